/*
 * Switches between desktop and SteamVR rendering with coroutines that load an XR device by name,
 * wait a frame for it to take effect, and then report the result through events and Globals.
 * Update pushes the camera's world-to-local and inverse view matrices to shaders every frame.
 * Pooled objects are released in two stages across frames.
 */
using System.Collections;
using Diva.Events;
using Diva.Utilities;
using UnityEngine;
using UnityEngine.XR;
using Valve.VR;

namespace Diva.Scene {
    public class VRSwitcher: MonoBehaviour {
        public event NoParametersEventHandler EnableVREvent;
        public event NoParametersEventHandler DisableVREvent;

        public void StartSteamVR() {
            StartCoroutine(SwitchToSteamVR());
        }

        public void StopSteamVR() {
            StartCoroutine(SwitchToDesktop());
        }

        /// <summary>
        /// Disable steamvr and loads the player back into a normal unity scene
        /// </summary>
        IEnumerator SwitchToDesktop() {
            if (XRSettings.loadedDeviceName == "None" || XRSettings.loadedDeviceName == "") {
                yield return null;
            }
            
            SteamVR_Behaviour.instance.enabled = false;
            XRSettings.LoadDeviceByName("None");

            yield return null;
            
            // VR status changes only if the device really unloaded; the clipping radius below is
            // set either way.
            if (XRSettings.loadedDeviceName == "None" || XRSettings.loadedDeviceName == "") {
                DisableVREvent?.Invoke();
                Globals.SetVRStatus(false);
            }
            
            Shader.SetGlobalFloat("_HeadClippingRadius", 0.05f);
        }

        IEnumerator SwitchToSteamVR() {
            if (XRSettings.loadedDeviceName == "OpenVR") {
                yield return null;
            }
            
            XRSettings.LoadDeviceByName("OpenVR");
            yield return null;
            
            // EnableVREvent fires before the SteamVR behaviour is re-enabled.
            if (XRSettings.loadedDeviceName == "OpenVR") {
                EnableVREvent?.Invoke();
                SteamVR_Behaviour.instance.enabled = true;
                Globals.SetVRStatus(true);
            }

            Shader.SetGlobalFloat("_HeadClippingRadius", 0.12f);
        }

        private void Update() {
            Shader.SetGlobalMatrix(Constants.SHADER_ID_CAMERA_WORLD_TO_LOCAL, Globals._camera.transform.worldToLocalMatrix);
            Shader.SetGlobalMatrix(Constants.SHADER_ID_VIEW_MATRIX_INVERSE, Globals._camera.cameraToWorldMatrix.inverse);
        }

        public void DestroyBoxCollider(GameObjectPool pool, GameObjectReference go) {
            StartCoroutine(DestroyBoxColliderCoroutine(pool, go));
        }

        private IEnumerator DestroyBoxColliderCoroutine(GameObjectPool pool, GameObjectReference go) {
            // VR components are released first and the object itself two end-of-frames later.
            pool.DeallocateVRComponents(go);
            yield return new WaitForEndOfFrame();
            yield return new WaitForEndOfFrame();
            pool.Deallocate(go);
        }
    }
}
