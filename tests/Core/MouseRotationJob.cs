using Diva;
using Diva.Scene;
using Diva.Volume;
using UnityEngine;
using Xunit;

namespace Tests.Core
{
    public class MouseRotationJob
    {
        [Fact]
        public void DraggingTheMouseTurnsALoadedVolume()
        {
            // The volume's object as CreateRenderVolume builds it: inactive while its parts are
            // added, then the handle, collider, MouseballRotation and Draggable.
            Host.Reset();
            GameObject go = Host.Start(typeof(MouseballRotation));
            go.SetActive(false);
            Globals._camera = Camera.main;
            RenderResourceHandle handle = new RenderResourceHandle { _type = RenderResourceType.Volume, _system_id = 0 };
            Diva.Volume.Volume volume = new Diva.Volume.Volume { _render_resource_handle = handle };
            Diva.Utilities.Volume.InitializeVolumeParent(go, handle, volume, new float[3], new float[] { 1, 1, 1 });
            Draggable draggable = go.AddComponent<Draggable>();
            draggable._mesh_renderer = go.AddComponent<MeshRenderer>();
            draggable._material = draggable._mesh_renderer.material;
            go.transform.position = Globals._camera.transform.position + 10 * Globals._camera.transform.forward;
            go.SetActive(true);
            Quaternion before = go.transform.rotation;

            Host.Execute("mouse 960 540");
            Host.Execute("mouse button 0 down");
            Host.Execute("mouse 1000 540");

            Assert.True(Vector3.Distance(go.transform.rotation * Vector3.forward, before * Vector3.forward) > 0.1f);
        }
    }
}
