/*
 * Builds and drives the interaction tools of render volumes. The constructor makes one parent
 * object, and Create instantiates the interact prefab for a volume under it. Create then stores
 * the prefab's InteractInstance on the volume and initializes the tagger, cropper and selector
 * from the volume's render info. Create must run before any Enable, Disable, Reset or Destroy call
 * for that volume, since each of those reads v._interact_instance. EnableState and DisableState
 * route a controller state to the matching tool, and each enable or disable call also updates the
 * InteractInstance flag for that tool.
 */
using UnityEngine;
using Diva.Volume;
using Diva.Scene.Interact.Cropper;
using Diva.Scene.Interact.Selector;
using Diva.Scene.Interact.Tagger;

namespace Diva.Scene.Interact
{
    /// <summary>
    /// Generic over the volume type, so every method takes a RenderVolume&lt;T&gt;; all interact
    /// objects made by one manager share its single parent object.
    /// </summary>
    public class InteractManager<T> where T : Diva.Volume.Volume
    {
        GameObject _go;
        public GameObject _controller_go;
        T _id;

        #region Public Functions

        public InteractManager()
        {
            // Parent object for every interact instance that Create makes, which keeps them
            // grouped in the scene hierarchy.
            _go = new GameObject("Interact Manager");
        }

        //Create and initialize the interaction functions of a volume
        public void Create(RenderVolume<T> v)
        {
            //create an instance of the interact prefab
            GameObject interact_go = Object.Instantiate((GameObject)UnityEngine.Resources.Load("Diva/Scene/VR/Interact/Interact Instance", typeof(GameObject)));
            // Takes the name of the volume's parent object, which tells the interact objects of
            // different volumes apart in the hierarchy.
            interact_go.name = v._parent.name;
            interact_go.transform.SetParent(_go.transform);

            //setup the monobehavior
            v._interact_instance = interact_go.GetComponent<InteractInstance>();

            //create corresponding scene functions
            CreateTagger(v);
            // The prefab's InteractInstance must already reference all three tool components, or
            // these initialize calls throw on a null reference.
            CreateCropper(v);
            CreateSelector(v);
        }

        private void CreateTagger(RenderVolume<T> render_volume)
        {
            // Each tool receives the same render volume info, and its own ToString() text as the
            // second argument.
            render_volume._interact_instance._tagger_instance.Initialize(render_volume.GetRenderVolumeInfo(), render_volume._interact_instance._tagger_instance.ToString());
        }

        /// <summary>
        /// Disable calls the tool first and then clears the flag; Reset leaves the flag as it is.
        /// </summary>
        public void DisableTagger(RenderVolume<T> render_volume)
        {
            render_volume._interact_instance._tagger_instance.Disable();
            render_volume._interact_instance._tagger_enabled = false;
        }

        public void EnableTagger(RenderVolume<T> render_volume)
        {
            // The flag is set before the tool is enabled here, while EnableSelector sets it after.
            render_volume._interact_instance._tagger_enabled = true;
            render_volume._interact_instance._tagger_instance.Enable();
        }

        public void ResetTagger(RenderVolume<T> render_volume)
        {
            render_volume._interact_instance._tagger_instance.Reset();
        }


        private void CreateCropper(RenderVolume<T> v)
        {
            v._interact_instance._cropper_instance.Initialize(v.GetRenderVolumeInfo(), v._interact_instance._cropper_instance.ToString());
        }

        public void EnableCropper(RenderVolume<T> v)
        {
            v._interact_instance._cropper_enabled = true;
            v._interact_instance._cropper_instance.Enable();
        }

        public void DisableCropper(RenderVolume<T> v)
        {
            v._interact_instance._cropper_instance.Disable();
            v._interact_instance._cropper_enabled = false;
        }

        public void ResetCropper(RenderVolume<T> v)
        {
            v._interact_instance._cropper_instance.Reset();
        }


        private void CreateSelector(RenderVolume<T> v)
        {
            v._interact_instance._selector_instance.Initialize(v.GetRenderVolumeInfo(), v._interact_instance._selector_instance.ToString());
        }

        public void EnableSelector(RenderVolume<T> v)
        {
            v._interact_instance._selector_instance.Enable();
            v._interact_instance._selector_enabled = true;
        }

        public void DisableSelector(RenderVolume<T> v)
        {
            v._interact_instance._selector_instance.Disable();
            v._interact_instance._selector_enabled = false;
        }

        public void ResetSelector(RenderVolume<T> v)
        {
            v._interact_instance._selector_instance.Reset();
        }

        /// <summary>
        /// Removes the InteractInstance component, whose OnDestroy also destroys the three tools,
        /// and then its game object. Unity defers destruction to the end of the frame, so reading
        /// .gameObject after the first call still works.
        /// </summary>
        public void Destroy(RenderVolume<T> render_volume)
        {
            Object.Destroy(render_volume._interact_instance);
            Object.Destroy(render_volume._interact_instance.gameObject);
        }

        public T GetCurrentVolume()
        {
            return _id;
        }

        /// <summary>
        /// Maps a controller state to the matching enable call; any other state falls to default
        /// and changes nothing.
        /// </summary>
        public void EnableState(RenderVolume<T> v, ControllerState controller_state)
        {
            switch (controller_state)
            {
                case ControllerState.Tagger:
                    EnableTagger(v);
                    break;
                case ControllerState.Cropper:
                    EnableCropper(v);
                    break;
                case ControllerState.Selector:
                    EnableSelector(v);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Mirror of EnableState; unmatched states leave every tool as it is.
        /// </summary>
        public void DisableState(RenderVolume<T> v, ControllerState controller_state)
        {
            switch (controller_state)
            {
                case ControllerState.Tagger:
                    DisableTagger(v);
                    break;
                case ControllerState.Cropper:
                    DisableCropper(v);
                    break;
                case ControllerState.Selector:
                    DisableSelector(v);
                    break;
                default:
                    break;
            }
        }
        #endregion
    }
}
