/*
 * Exercises a GameObject pool and logs its results. It fills a four-slot pool, checks that one
 * more allocation reports full, grows the pool and fills the new half. It then frees and
 * reallocates slots to check that handles carry an index and a generation. Most steps log an error
 * and stop on an unexpected status.
 */
using Diva.Utilities;
using UnityEngine;

public class GameObjectPoolTests : MonoBehaviour
{
    private GameObjectPool _pool;

    // Start is called before the first frame update
    void Start()
    {
        const int kArrSize = 4;
        _pool = new GameObjectPool(kArrSize, "Volume Pool", "Volume");

        GameObjectReference[] gameobject = new GameObjectReference[kArrSize];

        // This single handle is refilled by every Allocate call through ref.
        GameObjectReference temp = new GameObjectReference();

        for (int i = 0; i < kArrSize; ++i)
        {
            var status = _pool.Allocate(ref temp);
            Debug.Log("Generation: " + temp._generation);
            Debug.Log("Index: " + temp._index);
            // Any negative status counts as a failure.
            if ((int)status < 0)
            {
                Debug.LogError("Could not allocate " + i + "th gameobject.");
                break;
            }
            gameobject[i] = temp;

            if (_pool.GetObject(temp, out GameObject g) == PoolStatus.INVALID_HANDLE)
            {
                Debug.LogError("Mein Hertz brennt!");
                break;
            }
            g.SetActive(true);
        }

        // Four allocations in a four-slot pool must leave it reporting POOL_FULL.
        if (_pool.Allocate(ref temp) != PoolStatus.POOL_FULL)
        {
            Debug.LogError("Allocated in full pool!");
            return;
        }

        if (_pool.Grow() == PoolStatus.GROWING_FAILED)
        {
            Debug.LogError("Ich tu dir Weh.");
        }

        Debug.Log("Pool doubled its capacity.");

        Debug.Log("First half of the pool should be active.");

        for (int i = 0; i < kArrSize; ++i)
        {
            var status = _pool.Allocate(ref temp);
            Debug.Log("Generation: " + temp._generation);
            Debug.Log("Index: " + temp._index);
            if ((int)status < 0)
            {
                Debug.LogError("Could not allocate " + i + "th gameobject.");
                break;
            }
            gameobject[i] = temp;

            if (_pool.GetObject(temp, out GameObject g) == PoolStatus.INVALID_HANDLE)
            {
                Debug.LogError("Mein Hertz brennt!");
                break;
            }
            g.SetActive(true);
        }

        if (_pool.Allocate(ref temp) != PoolStatus.POOL_FULL)
        {
            Debug.LogError("Allocated in full pool!");
            return;
        }


        // temp still holds the last handle from the second fill. Freeing it once must succeed, and
        // freeing it again must be rejected as INVALID_HANDLE.
        if (_pool.Deallocate(temp) != PoolStatus.SUCCESS)
        {
            Debug.LogError("Something wrong happened. Valid resource could not be freed.");
            return;
        }


        if (_pool.Deallocate(temp) != PoolStatus.INVALID_HANDLE)
        {
            Debug.LogError("Something wrong happened. Cannot free invalid resource.");
            return;
        }

        if (_pool.Allocate(ref temp) != PoolStatus.SUCCESS)
        {
            Debug.LogError("Could not allocate in non full pool.");
            return;
        }

        // The freed slot 7 is expected back with its generation raised from 0 to 1, which is why
        // the stale handle was rejected.
        if (temp._index != 7 || temp._generation != 1)
        {
            Debug.LogError("Alloaction failure");
            return;
        }


        // These are hand-built handles for slot 6 from the second fill and for the reallocated
        // slot 7.
        temp._index = 6;
        temp._generation = 0;

        if (_pool.Deallocate(temp) != PoolStatus.SUCCESS)
        {
            Debug.LogError("Something wrong happened. Valid resource could not be freed.");
            return;
        }

        temp._index = 7;
        temp._generation = 1;

        if (_pool.Deallocate(temp) != PoolStatus.SUCCESS)
        {
            Debug.LogError("Something wrong happened. Valid resource could not be freed.");
            return;
        }

        if (_pool.Allocate(ref temp) != PoolStatus.SUCCESS)
        {
            Debug.LogError("Could not allocate in non full pool.");
            return;
        }

        // With 6 and then 7 freed, slot 6 is expected next, at generation 1.
        if (temp._index != 6 || temp._generation != 1)
        {
            Debug.LogError("Alloaction failure");
            return;
        }
    }

    // Update is called once per frame
    void Update()
    {

    }
}
