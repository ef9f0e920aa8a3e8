using UnityEngine;

namespace Diva.Utilities
{
    public class GameObjectReference : InternalReference {
    }

    /// <summary>
    /// Pool of inactive GameObjects under one holder object. Each is named prefix, space, index, so
    /// slot 3 with prefix "Brick" is "Brick 3".
    /// </summary>
    public class GameObjectPool
        : Pool<GameObject, GameObjectReference> {
        /// @brief Create a GameObject Pool
        /// @param[in] initial_size Initial number of objects
        /// @param[in] parent_name The name of the parent GameObject holding the pool
        /// @param[in] name_prefix Prefix given to the objects. The index is appended, i.e name_prefix + " " + index
        public GameObjectPool(int initial_size, string parent_name, string name_prefix) : base(initial_size) {
            _parent_go = new GameObject(parent_name);
            for (int i = 0; i < capacity; ++i) {
                var go = new GameObject(name_prefix + " " + i);
                // Idle objects stay inactive, so they neither render nor run components while in
                // the pool.
                go.SetActive(false);
                go.transform.parent = _parent_go.transform;
                _pool[i] = go;
            }
            _name_prefix = name_prefix;
        }

        /// @copydoc Pool::Deallocate()
        public override PoolStatus Deallocate(GameObjectReference handle) {
            if (IsHandleValid(handle)) {
                GameObject go = this._pool[handle._index];
                go.SetActive(false);
                // Before the slot is released, the object is reset to a bare state: back under the
                // holder, with an identity transform and no components. The next user then starts
                // clean.
                go.transform.parent = _parent_go.transform;
                go.transform.position = Vector3.zero;
                go.transform.rotation = Quaternion.identity;
                go.transform.localScale = Vector3.one;
                var components = go.GetComponents<Component>();
                foreach (var comp in components) {
                    // A GameObject cannot lose its Transform, so it is the one component left.
                    if (comp is Transform) {
                        continue;
                    }
                    // Destroy is deferred to the end of the frame, so the stripped components
                    // still exist for the rest of this frame.
                    GameObject.Destroy(comp);
                }
                base.Deallocate(handle);
                return PoolStatus.SUCCESS;
            } else {
                return PoolStatus.INVALID_HANDLE;
            }
        }

        /// @brief Destroys the VR interactable components of the given object
        public PoolStatus DeallocateVRComponents(GameObjectReference handle) {
            if (IsHandleValid(handle)) {
                GameObject go = this._pool[handle._index];
                var components = go.GetComponents<Diva.Scene.IVRInteractable>();
                foreach (var comp in components) {
                    // The cast is needed because Destroy takes a UnityEngine.Object and the
                    // interface type is not one.
                    GameObject.Destroy(comp as Component);
                }
                return PoolStatus.SUCCESS;
            } else {
                return PoolStatus.INVALID_HANDLE;
            }
        }

        /// @copydoc Pool::Grow()
        public override PoolStatus Grow() {
            uint lastIndex = capacity; // last index before growing
            if (base.Grow() == PoolStatus.SUCCESS) { // Doubles pool capacity and sets the _grow_size 
                for (uint i = lastIndex; i < capacity; ++i) {
                    // Names continue from the old capacity, so indices stay unique across growths.
                    var go = new GameObject(_name_prefix + " " + i);
                    go.transform.parent = _parent_go.transform;
                    go.SetActive(false);
                    this._pool[i] = go;
                }
                return PoolStatus.SUCCESS;
            }
            return PoolStatus.GROWING_FAILED;
        }

        private string _name_prefix;
        private GameObject _parent_go;
    }

}
