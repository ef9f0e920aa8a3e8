/*
 * Builds and controls the film objects for render volumes. Create loads the film prefab from
 * Resources, parents the copy under one shared "Film Manager" object, stores its FilmInstance on
 * the volume as _film_instance, then initializes that instance's player and spline components. The
 * player, spline and Destroy methods all reach those components through _film_instance, so Create
 * must run for a volume before any of them. The enable and disable calls also set the instance's
 * matching enabled flag, keeping it in step with the component.
 */
using Diva.Volume;
using UnityEngine;

namespace Diva.Scene.Film{
    using Volume = Diva.Volume;
    public class FilmManager<T> where T : Volume.Volume{
        // Parent game object for independent objects
        private GameObject _go;

        // The current volume
        private T _id;

        public FilmManager(){
            // Create the parent game object
            _go = new GameObject("Film Manager");
        }

        /// <summary>
        /// Create a new independent volume in the scene.
        /// </summary>
        /// <param name="v">Volume to be created.</param>
        public void Create(Volume.RenderVolume<T> v){
            GameObject film_instance = GameObject.Instantiate(Resources.Load("Diva/Scene/VR/Film/Film Instance", typeof(GameObject)) as GameObject);
            // Naming the copy after the volume's parent object tells the instances under the
            // shared parent apart.
            film_instance.name = v._parent.name;
            film_instance.transform.SetParent(_go.transform);

            v._film_instance = film_instance.GetComponent<FilmInstance>();

            // Create a player instance
            CreatePlayer(v);

            // Create a spline instance
            CreateSpline(v);
        }

        public void CreatePlayer(Volume.RenderVolume<T> v){
            // The player takes two Initialize calls, first with the volume info and the
            // component's ToString text, then with the volume's frame count.
            v._film_instance._player_instance.Initialize(v.GetRenderVolumeInfo(), v._film_instance._player_instance.ToString());
            v._film_instance._player_instance.Initialize(v._number_of_frames);
        }

        public void DisablePlayer(Volume.RenderVolume<T> v){
            v._film_instance._player_instance.Disable();
            v._film_instance._player_enabled = false;
        }

        public void EnablePlayer(Volume.RenderVolume<T> v){
            v._film_instance._player_instance.Enable();
            v._film_instance._player_enabled = true;
        }

        public void ResetPlayer(Volume.RenderVolume<T> v){
            v._film_instance._player_instance.Reset();
        }

        // Initialize the spline instance
        private void CreateSpline(Volume.RenderVolume<T> v){
            v._film_instance._spline_instance.Initialize(v.GetRenderVolumeInfo(), v._film_instance._spline_instance.ToString());
        }

        public void EnableSpline(Volume.RenderVolume<T> v){
            v._film_instance._spline_instance.Enable();
            v._film_instance._spline_enabled = true;
        }

        public void DisableSpline(Volume.RenderVolume<T> v){
            v._film_instance._spline_instance.Disable();
            v._film_instance._spline_enabled = false;
        }

        public void ResetSpline(Volume.RenderVolume<T> v){
            v._film_instance._spline_instance.Reset();
        }

        public void Destroy(Volume.RenderVolume<T> render_volume){
            // Unity defers Destroy to the end of the frame, so the component's gameObject is still
            // reachable on the next line. Destroying that object runs FilmInstance.OnDestroy,
            // which also destroys the player and spline objects.
            GameObject.Destroy(render_volume._film_instance);
            GameObject.Destroy(render_volume._film_instance.gameObject);
        }

        public T GetCurrentVolume(){
            return _id;
        }

        public void EnableState(Volume.RenderVolume<T> render_volume, ControllerState controller_state) {
            // Only Spline and Player are handled here; any other ControllerState value leaves both
            // components and flags unchanged.
            switch(controller_state){
                case ControllerState.Spline:{
                    EnableSpline(render_volume);
                    break;
                }
                case ControllerState.Player:{
                    EnablePlayer(render_volume);
                    break;
                }
            }
        }

        public void DisableState(Volume.RenderVolume<T> render_volume, ControllerState controller_state) {
            // Mirrors EnableState, so any state other than Spline or Player is ignored.
            switch(controller_state){
                case ControllerState.Spline:{
                    DisableSpline(render_volume);
                    break;
                }
                case ControllerState.Player:{
                    DisablePlayer(render_volume);
                    break;
                }
            }
        }
    }
}
