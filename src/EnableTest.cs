/*
 * Logs this GameObject's name with "enabled" on every OnEnable call.
 */
using UnityEngine;

public class EnableTest : MonoBehaviour
{
    void OnEnable() {
        Debug.Log(this.gameObject.name + " enabled");
    }
}
