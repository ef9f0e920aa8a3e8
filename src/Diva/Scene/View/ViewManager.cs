/*
 * Builds and drives the per-volume view tools of a volume renderer in a Unity scene. Create
 * instantiates one view prefab per RenderVolume and stores its ViewInstance on the volume. It then
 * initializes each tool on that instance in a fixed order, building for the two sampler tools a
 * grid of textured planes (one per brick on each of the three axis planes) and for the tracker
 * three axis lines. The Enable, Disable and Reset methods switch a single tool by calling into its
 * instance and recording a matching flag on the ViewInstance, and EnableState and DisableState map
 * a ControllerState onto those calls. Per-volume state lives on the RenderVolume and its
 * ViewInstance; the manager itself holds only the root object that parents each view it creates.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Diva.Scene.View
{
    /// <summary>
    /// T fixes the volume type of every RenderVolume&lt;T&gt; this manager accepts, so one manager
    /// instance works with volumes of a single type.
    /// </summary>
    public class ViewManager<T> where T : Diva.Volume.Volume
    {
        /// <summary>
        /// Scene root named "View Manager". Create parents each instantiated view under it, so the
        /// views of all volumes handled by this manager share one hierarchy node.
        /// </summary>
        private GameObject _go;
        public GameObject _controller_go;
        private T _id;

        /// <summary>
        /// Creating the manager creates a scene object, so it must be constructed where Unity
        /// allows GameObject creation, on the main thread.
        /// </summary>
        public ViewManager()
        {
            _go = new GameObject("View Manager");
        }

        /// <summary>
        /// Must run once per volume before any Enable, Disable, Reset or Destroy call for that
        /// volume, because all of those read render_volume._view_instance, which is first assigned
        /// here. The tool set-up calls that follow all reach their tools through that field.
        /// </summary>
        public void Create(Diva.Volume.RenderVolume<T> render_volume)
        {
            // The prefab is loaded by path from a Resources folder. If nothing is found there, the
            // cast yields null and Instantiate fails, so the prefab has to exist at exactly this
            // path.
            GameObject go = GameObject.Instantiate<GameObject>(Resources.Load("Diva/Scene/VR/View/View Instance", typeof(GameObject)) as GameObject);
            // The view takes the name of the volume's parent object, so each volume's view can be
            // told apart under the shared "View Manager" root.
            go.name = render_volume._parent.name;
            go.transform.SetParent(_go.transform);
            // The prefab root must carry a ViewInstance component. Each Create* call below
            // dereferences this field and the tool instances it holds.
            render_volume._view_instance = go.GetComponent<ViewInstance>();
            // The two samplers and the tracker build geometry in their Create methods. The
            // remaining calls only hand the volume's info to the tool's Initialize.
            CreateBasicSampler(render_volume);
            CreateSampler(render_volume);
            CreateTracker(render_volume);
            CreateGrids(render_volume);
            CreateScaler(render_volume);
            CreateOrientationLabel(render_volume);
            CreateDesktopClipper(render_volume);
            CreateBasicClipper(render_volume);
            CreateClipper(render_volume);
            CreateFlashlight(render_volume);
            CreateScreenCapture(render_volume);
            CreateProjections(render_volume);
        }

        /// <summary>
        /// Builds the basic sampler's three families of brick-sized planes (YZ, XZ, XY) under the
        /// sampler's root object. Each panel gets its own mesh copied from one template, its own
        /// material with a shader picked by channel layout, and a Sample*Instance component
        /// recording its brick indices. The root is left inactive, so nothing shows until
        /// EnableBasicSampler.
        /// </summary>
        private void CreateBasicSampler(Diva.Volume.RenderVolume<T> render_volume)
        {
            // Initialize receives the volume's info plus the instance's own ToString text.
            // EnableBasicSampler later reads _render_volume_info, which Initialize is expected to
            // fill.
            render_volume._view_instance._basic_sampler_instance.Initialize(render_volume.GetRenderVolumeInfo(), render_volume._view_instance._basic_sampler_instance.ToString());

            // Slot 0 holds the XY shader name, slot 1 the XZ name and slot 2 the YZ name. Each
            // panel family below calls Shader.Find with its own slot.
            string[] shader_names = new string[3];
            switch (render_volume._number_of_channels)
            {
                // With one channel no name is assigned, so all three slots stay null. The
                // transfer-texture branches further down also set nothing in this case.
                case 1:
                    break;
                // Two channels are split by _is_single_channel into the 1-Channel or 2-Channel
                // shader set. Within each set, only 8 and 16 bits per sample assign names; any
                // other bit depth leaves the slots null.
                case 2:
                    if (render_volume._is_single_channel)
                    {
                        switch (render_volume._bits_per_sample)
                        {
                            case 8:
                                shader_names[0] = "Diva/Plane Sampler XY 1-Channel";
                                shader_names[1] = "Diva/Plane Sampler XZ 1-Channel";
                                shader_names[2] = "Diva/Plane Sampler YZ 1-Channel";
                                break;
                            case 16:
                                shader_names[0] = "Diva/Plane Sampler XY 1-Channel 16-bit";
                                shader_names[1] = "Diva/Plane Sampler XZ 1-Channel 16-bit";
                                shader_names[2] = "Diva/Plane Sampler YZ 1-Channel 16-bit";
                                break;
                        }
                    }
                    else
                    {
                        switch (render_volume._bits_per_sample)
                        {
                            case 8:
                                shader_names[0] = "Diva/Plane Sampler XY 2-Channel";
                                shader_names[1] = "Diva/Plane Sampler XZ 2-Channel";
                                shader_names[2] = "Diva/Plane Sampler YZ 2-Channel";
                                break;
                            case 16:
                                shader_names[0] = "Diva/Plane Sampler XY 2-Channel 16-bit";
                                shader_names[1] = "Diva/Plane Sampler XZ 2-Channel 16-bit";
                                shader_names[2] = "Diva/Plane Sampler YZ 2-Channel 16-bit";
                                break;
                        }
                    }
                    break;
                // Three and four channels share the same 3or4-Channel shaders. They differ only in
                // how many transfer textures are bound per material below (three versus four).
                case 3:
                    shader_names[0] = "Diva/Plane Sampler XY 3or4-Channel";
                    shader_names[1] = "Diva/Plane Sampler XZ 3or4-Channel";
                    shader_names[2] = "Diva/Plane Sampler YZ 3or4-Channel";
                    break;
                case 4:
                    shader_names[0] = "Diva/Plane Sampler XY 3or4-Channel";
                    shader_names[1] = "Diva/Plane Sampler XZ 3or4-Channel";
                    shader_names[2] = "Diva/Plane Sampler YZ 3or4-Channel";
                    break;
            }

            // The sampler instance is given the volume's texture array, its 1D transfer-function
            // textures and its brick indices, which are the same objects the RenderVolume holds.
            render_volume._view_instance._basic_sampler_instance._volume_textures = render_volume._textures;
            render_volume._view_instance._basic_sampler_instance._transfer_function_textures = render_volume._1d_transfer_function_texture;
            render_volume._view_instance._basic_sampler_instance._brick_indices = render_volume._brick_indices;

            // While being built, the root hangs under the sampler instance's own transform.
            // EnableBasicSampler moves it next to the volume's surrounding box, and
            // DisableBasicSampler moves it back here.
            render_volume._view_instance._basic_sampler_instance._root_gameobject.transform.SetParent(render_volume._view_instance._basic_sampler_instance.transform);

            List<Vector3> vertices = new List<Vector3>();
            List<int> line_indices = new List<int>();
            List<Vector2> uv = new List<Vector2>();
            // These locals are placeholders. InitializeRenderGameObject writes the filter and
            // renderer of each new panel into them through ref, and the following lines configure
            // that panel through them.
            MeshRenderer mesh_renderer = new MeshRenderer();
            MeshFilter mesh_filter = new MeshFilter();
            Mesh mesh_plane = new Mesh();
            // One template plane is generated from the y and z brick counts and reused for all
            // three families. Each panel copies these lists into a mesh of its own, so panels
            // never share a Mesh.
            Diva.Utilities.Volume.GenerateSamplingPlanes(render_volume._y_bricks, render_volume._z_bricks, ref vertices, ref line_indices, ref uv);

            // Per-axis gap between the full brick grid and the box scale, halved. Example: 4×3×2
            // bricks with box scale (3.5, 3, 1.2) gives ((4−3.5)/2, 0, (2−1.2)/2) = (0.25, 0,
            // 0.4). Adding it to every panel shifts the grid so that the partial bricks overhang
            // on the upper side.
            Vector3 volume_upper_offset = new Vector3(render_volume._x_bricks, render_volume._y_bricks, render_volume._z_bricks) - render_volume._surrounding_box.transform.localScale;
            volume_upper_offset /= 2.0f;

            //Create all sampling planes YZ
            render_volume._view_instance._basic_sampler_instance._sampler_yz = new GameObject("YZ");
            render_volume._view_instance._basic_sampler_instance._sampler_yz.transform.SetParent(render_volume._view_instance._basic_sampler_instance._root_gameobject.transform);
            // One panel per (y, z) brick pair, stored row by row. plane_idx = y_index·z_bricks +
            // z_index; with 2 z bricks, panel (1, 0) lands at index 2.
            render_volume._view_instance._basic_sampler_instance._yz_panels = new GameObject[render_volume._y_bricks * render_volume._z_bricks];
            render_volume._view_instance._basic_sampler_instance._yz_instance = new Diva.Scene.View.Sampler.SampleYZInstance[render_volume._y_bricks * render_volume._z_bricks];
            int plane_idx = 0;
            // The outer loop runs over y and the inner loop over z. This order is what makes
            // plane_idx match the row-by-row layout of _yz_panels and _yz_instance.
            for (uint y_index = 0; y_index < render_volume._y_bricks; y_index++)
            {
                for (uint z_index = 0; z_index < render_volume._z_bricks; z_index++)
                {
                    render_volume._view_instance._basic_sampler_instance._yz_panels[plane_idx] = new GameObject($"YZ ({y_index},{z_index})");
                    // Adds rendering components to the new panel and returns its MeshFilter and
                    // MeshRenderer through the ref locals, so the next lines set the mesh and
                    // material on this panel.
                    Diva.Utilities.Volume.InitializeRenderGameObject(render_volume._view_instance._basic_sampler_instance._yz_panels[plane_idx], ref mesh_filter, ref mesh_renderer);

                    // A new Mesh is created per panel from the same template lists, so changing
                    // one panel's mesh leaves the others untouched.
                    mesh_plane = new Mesh();
                    mesh_plane.vertices = vertices.ToArray();
                    mesh_plane.SetIndices(line_indices.ToArray(), MeshTopology.Triangles, 0);
                    mesh_plane.uv = uv.ToArray();
                    mesh_filter.mesh = mesh_plane;

                    // A −90° turn about Y orients the template for this family. XZ panels use 90°
                    // about X and XY panels keep the template's rotation, so one template serves
                    // all three orientations.
                    render_volume._view_instance._basic_sampler_instance._yz_panels[plane_idx].transform.localEulerAngles = new Vector3(0, -90, 0);
                    // All YZ panels sit on the x = −x_bricks/2 face. The z position is reversed:
                    // with 2 z bricks, z_index 0 gives (2−1−0)−1 = 0 and z_index 1 gives −1,
                    // before the offset is added. Example with 4×3×2 bricks and offset (0.25, 0,
                    // 0.4): panel (y 0, z 0) sits at (−1.75, −1.5, 0.4).
                    render_volume._view_instance._basic_sampler_instance._yz_panels[plane_idx].transform.localPosition = new Vector3(-0.5f * render_volume._x_bricks, y_index - 0.5f * render_volume._y_bricks, (render_volume._z_bricks - 1 - z_index) - 0.5f * render_volume._z_bricks) + volume_upper_offset;
                    render_volume._view_instance._basic_sampler_instance._yz_panels[plane_idx].transform.SetParent(render_volume._view_instance._basic_sampler_instance._sampler_yz.transform);
                    // Panels are switched on one by one. Visibility of the whole family is
                    // governed by the root object, which is deactivated at the end of this method.
                    render_volume._view_instance._basic_sampler_instance._yz_panels[plane_idx].SetActive(true);

                    // Each panel gets its own material, because the clipping floats set below
                    // differ between panels at the upper edges.
                    Material mat = new Material(Shader.Find(shader_names[2]));

                    // The box length minus the count of full bricks before the last one gives the
                    // share of the last brick inside the box. Example: 3 y bricks with box scale y
                    // 2.6 gives 2.6 − 2 = 0.6, so the last row receives _ClippingPositionY = 1 −
                    // 0.6 = 0.4.
                    float above_uncertainty_y = render_volume._surrounding_box.transform.localScale.y - (render_volume._y_bricks - 1);
                    float above_uncertainty_z = render_volume._surrounding_box.transform.localScale.z - (render_volume._z_bricks - 1);
                    // Only the top y row touches the box's upper y edge, so only those panels
                    // receive a Y clipping value. The other panels keep the shader's default.
                    if (y_index == render_volume._y_bricks - 1)
                    {
                        mat.SetFloat("_ClippingPositionY", 1.0f - above_uncertainty_y);
                    }
                    // Because z positions are reversed, loop index 0 is placed at the highest z.
                    // That makes it the brick at the box's upper z edge, which is why the Z
                    // clipping value goes on z_index 0 rather than on the last index.
                    if (z_index == 0)
                    {
                        mat.SetFloat("_ClippingPositionZ", 1.0f - above_uncertainty_z);
                    }

                    // One transfer-function texture is bound per channel for 2 to 4 channels.
                    // _1d_transfer_function_texture must hold at least that many entries,
                    // otherwise indexing fails. A single channel binds none here.
                    if (render_volume._number_of_channels == 2)
                    {
                        mat.SetTexture(Constants.SHADER_ID_TRANSFER_TEX_1, render_volume._1d_transfer_function_texture[0]);
                        mat.SetTexture(Constants.SHADER_ID_TRANSFER_TEX_2, render_volume._1d_transfer_function_texture[1]);
                    }
                    else if (render_volume._number_of_channels == 3)
                    {
                        mat.SetTexture(Constants.SHADER_ID_TRANSFER_TEX_1, render_volume._1d_transfer_function_texture[0]);
                        mat.SetTexture(Constants.SHADER_ID_TRANSFER_TEX_2, render_volume._1d_transfer_function_texture[1]);
                        mat.SetTexture(Constants.SHADER_ID_TRANSFER_TEX_3, render_volume._1d_transfer_function_texture[2]);
                    }
                    else if (render_volume._number_of_channels == 4)
                    {
                        mat.SetTexture(Constants.SHADER_ID_TRANSFER_TEX_1, render_volume._1d_transfer_function_texture[0]);
                        mat.SetTexture(Constants.SHADER_ID_TRANSFER_TEX_2, render_volume._1d_transfer_function_texture[1]);
                        mat.SetTexture(Constants.SHADER_ID_TRANSFER_TEX_3, render_volume._1d_transfer_function_texture[2]);
                        mat.SetTexture(Constants.SHADER_ID_TRANSFER_TEX_4, render_volume._1d_transfer_function_texture[3]);
                    }

                    // Assigning the material to the panel's renderer through the ref local makes
                    // this panel draw with its own shader settings.
                    mesh_renderer.material = mat;

                    // Each panel gets a SampleYZInstance recording which brick row and column it
                    // covers. The instance is stored at the same plane_idx as its GameObject, so
                    // both arrays stay index-aligned.
                    Diva.Scene.View.Sampler.SampleYZInstance instance = render_volume._view_instance._basic_sampler_instance._yz_panels[plane_idx].AddComponent<Diva.Scene.View.Sampler.SampleYZInstance>();
                    // The X field, which a YZ panel does not index, is given the fixed value 9999u
                    // instead of a loop index.
                    instance._x_brick = 9999u;
                    instance._y_index = y_index;
                    // The stored z index is reversed just like the position. With 2 z bricks, loop
                    // index 0 is stored as 1, matching the panel placed at the higher z.
                    instance._z_index = render_volume._z_bricks - 1 - z_index;
                    // The stored material is what the instance component works with later, so
                    // clipping values set above travel with it.
                    instance._material = mesh_renderer.material;
                    render_volume._view_instance._basic_sampler_instance._yz_instance[plane_idx] = instance;

                    plane_idx++;
                }
            }

            render_volume._view_instance._basic_sampler_instance._sampler_yz.transform.SetParent(render_volume._view_instance._basic_sampler_instance._root_gameobject.transform);

            //Create all sampling planes XZ
            render_volume._view_instance._basic_sampler_instance._sampler_xz = new GameObject("XZ");
            // Container for the XZ family, placed under the same root as the YZ container.
            render_volume._view_instance._basic_sampler_instance._sampler_xz.transform.SetParent(render_volume._view_instance._basic_sampler_instance._root_gameobject.transform);
            // One panel per (x, z) brick pair, x-major: plane_idx = x_index·z_bricks + z_index.
            render_volume._view_instance._basic_sampler_instance._xz_panels = new GameObject[render_volume._x_bricks * render_volume._z_bricks];
            render_volume._view_instance._basic_sampler_instance._xz_instance = new Diva.Scene.View.Sampler.SampleXZInstance[render_volume._x_bricks * render_volume._z_bricks];
            plane_idx = 0;
            for (uint x_index = 0; x_index < render_volume._x_bricks; x_index++)
            {
                for (uint z_index = 0; z_index < render_volume._z_bricks; z_index++)
                {
                    render_volume._view_instance._basic_sampler_instance._xz_panels[plane_idx] = new GameObject($"XZ ({x_index},{z_index})");
                    Diva.Utilities.Volume.InitializeRenderGameObject(render_volume._view_instance._basic_sampler_instance._xz_panels[plane_idx], ref mesh_filter, ref mesh_renderer);

                    mesh_plane = new Mesh();
                    mesh_plane.vertices = vertices.ToArray();
                    mesh_plane.SetIndices(line_indices.ToArray(), MeshTopology.Triangles, 0);
                    mesh_plane.uv = uv.ToArray();
                    mesh_filter.mesh = mesh_plane;

                    // A 90° turn about X lays the template flat, spanning the X and Z axes.
                    render_volume._view_instance._basic_sampler_instance._xz_panels[plane_idx].transform.localEulerAngles = new Vector3(90, 0, 0);
                    // All XZ panels sit on the bottom face y = −y_bricks/2, with z reversed as for
                    // YZ. Example with 4×3×2 bricks and offset (0.25, 0, 0.4): panel (x 3, z 1)
                    // sits at (3−2+0.25, −1.5, 0−1+0.4) = (1.25, −1.5, −0.6).
                    render_volume._view_instance._basic_sampler_instance._xz_panels[plane_idx].transform.localPosition = new Vector3(x_index - 0.5f * render_volume._x_bricks, -0.5f * render_volume._y_bricks, (render_volume._z_bricks - 1 - z_index) - 0.5f * render_volume._z_bricks) + volume_upper_offset;
                    render_volume._view_instance._basic_sampler_instance._xz_panels[plane_idx].transform.SetParent(render_volume._view_instance._basic_sampler_instance._sampler_xz.transform);
                    render_volume._view_instance._basic_sampler_instance._xz_panels[plane_idx].SetActive(true);

                    // Slot 1 holds the XZ shader name chosen by the channel switch above.
                    Material mat = new Material(Shader.Find(shader_names[1]));

                    // X and Z are the two axes an XZ panel spans, so these are the two that can
                    // need clipping at the box's upper edge.
                    float above_uncertainty_x = render_volume._surrounding_box.transform.localScale.x - (render_volume._x_bricks - 1);
                    float above_uncertainty_z = render_volume._surrounding_box.transform.localScale.z - (render_volume._z_bricks - 1);
                    // The last x column reaches the upper x edge. Example: 4 x bricks with box
                    // scale x 3.5 gives 3.5 − 3 = 0.5, so _ClippingPositionX = 0.5.
                    if (x_index == render_volume._x_bricks - 1)
                    {
                        mat.SetFloat("_ClippingPositionX", 1.0f - above_uncertainty_x);
                    }
                    // As with YZ, loop index 0 lies at the highest z, so it receives the Z
                    // clipping value.
                    if (z_index == 0)
                    {
                        mat.SetFloat("_ClippingPositionZ", 1.0f - above_uncertainty_z);
                    }

                    // The same per-channel transfer texture binding as for YZ. The counts must
                    // match _number_of_channels.
                    if (render_volume._number_of_channels == 2)
                    {
                        mat.SetTexture(Constants.SHADER_ID_TRANSFER_TEX_1, render_volume._1d_transfer_function_texture[0]);
                        mat.SetTexture(Constants.SHADER_ID_TRANSFER_TEX_2, render_volume._1d_transfer_function_texture[1]);
                    }
                    else if (render_volume._number_of_channels == 3)
                    {
                        mat.SetTexture(Constants.SHADER_ID_TRANSFER_TEX_1, render_volume._1d_transfer_function_texture[0]);
                        mat.SetTexture(Constants.SHADER_ID_TRANSFER_TEX_2, render_volume._1d_transfer_function_texture[1]);
                        mat.SetTexture(Constants.SHADER_ID_TRANSFER_TEX_3, render_volume._1d_transfer_function_texture[2]);
                    }
                    else if (render_volume._number_of_channels == 4)
                    {
                        mat.SetTexture(Constants.SHADER_ID_TRANSFER_TEX_1, render_volume._1d_transfer_function_texture[0]);
                        mat.SetTexture(Constants.SHADER_ID_TRANSFER_TEX_2, render_volume._1d_transfer_function_texture[1]);
                        mat.SetTexture(Constants.SHADER_ID_TRANSFER_TEX_3, render_volume._1d_transfer_function_texture[2]);
                        mat.SetTexture(Constants.SHADER_ID_TRANSFER_TEX_4, render_volume._1d_transfer_function_texture[3]);
                    }

                    mesh_renderer.material = mat;

                    // Records the panel's x and reversed z indices. The Y field, which this family
                    // does not index, gets 9999u.
                    Diva.Scene.View.Sampler.SampleXZInstance instance = render_volume._view_instance._basic_sampler_instance._xz_panels[plane_idx].AddComponent<Diva.Scene.View.Sampler.SampleXZInstance>();
                    instance._x_index = x_index;
                    instance._y_brick = 9999u;
                    // With 2 z bricks, loop index 0 is stored as 1, so the stored index agrees
                    // with the panel's z position.
                    instance._z_index = render_volume._z_bricks - 1 - z_index;
                    instance._material = mesh_renderer.material;
                    render_volume._view_instance._basic_sampler_instance._xz_instance[plane_idx] = instance;

                    plane_idx++;
                }
            }

            render_volume._view_instance._basic_sampler_instance._sampler_xz.transform.SetParent(render_volume._view_instance._basic_sampler_instance._root_gameobject.transform);

            //Create all sampling planes XY
            render_volume._view_instance._basic_sampler_instance._sampler_xy = new GameObject("XY");
            // Container for the XY family, the third and last one under the root.
            render_volume._view_instance._basic_sampler_instance._sampler_xy.transform.SetParent(render_volume._view_instance._basic_sampler_instance._root_gameobject.transform);
            // One panel per (x, y) brick pair, x-major: plane_idx = x_index·y_bricks + y_index.
            render_volume._view_instance._basic_sampler_instance._xy_panels = new GameObject[render_volume._x_bricks * render_volume._y_bricks];
            render_volume._view_instance._basic_sampler_instance._xy_instance = new Diva.Scene.View.Sampler.SampleXYInstance[render_volume._x_bricks * render_volume._y_bricks];
            plane_idx = 0;
            for (uint x_index = 0; x_index < render_volume._x_bricks; x_index++)
            {
                for (uint y_index = 0; y_index < render_volume._y_bricks; y_index++)
                {
                    render_volume._view_instance._basic_sampler_instance._xy_panels[plane_idx] = new GameObject($"XY ({x_index},{y_index})");
                    // Same ref hand-off as above: the new panel's filter and renderer come back
                    // through mesh_filter and mesh_renderer.
                    Diva.Utilities.Volume.InitializeRenderGameObject(render_volume._view_instance._basic_sampler_instance._xy_panels[plane_idx], ref mesh_filter, ref mesh_renderer);

                    mesh_plane = new Mesh();
                    mesh_plane.vertices = vertices.ToArray();
                    mesh_plane.SetIndices(line_indices.ToArray(), MeshTopology.Triangles, 0);
                    mesh_plane.uv = uv.ToArray();
                    mesh_filter.mesh = mesh_plane;

                    // XY panels keep the template rotation and sit on the back face z =
                    // −z_bricks/2. Unlike the z axis in the other families, x and y run forward
                    // here. Example with 4×3×2 bricks and offset (0.25, 0, 0.4): panel (0, 0) sits
                    // at (−1.75, −1.5, −0.6).
                    render_volume._view_instance._basic_sampler_instance._xy_panels[plane_idx].transform.localPosition = new Vector3(x_index - 0.5f * render_volume._x_bricks, y_index - 0.5f * render_volume._y_bricks, -0.5f * render_volume._z_bricks) + volume_upper_offset;
                    render_volume._view_instance._basic_sampler_instance._xy_panels[plane_idx].transform.SetParent(render_volume._view_instance._basic_sampler_instance._sampler_xy.transform);
                    render_volume._view_instance._basic_sampler_instance._xy_panels[plane_idx].SetActive(true);

                    // Slot 0 holds the XY shader name chosen by the channel switch above.
                    Material mat = new Material(Shader.Find(shader_names[0]));

                    // X and Y are the two axes an XY panel spans, so each can need a clipping
                    // value at the upper edge.
                    float above_uncertainty_x = render_volume._surrounding_box.transform.localScale.x - (render_volume._x_bricks - 1);
                    float above_uncertainty_y = render_volume._surrounding_box.transform.localScale.y - (render_volume._y_bricks - 1);

                    // The last x column receives _ClippingPositionX = 1 − (scale.x − (x_bricks −
                    // 1)).
                    if (x_index == render_volume._x_bricks - 1)
                    {
                        mat.SetFloat("_ClippingPositionX", 1.0f - above_uncertainty_x);
                    }
                    // The last y row receives _ClippingPositionY in the same way. A panel in both
                    // the last column and the last row receives both values.
                    if (y_index == render_volume._y_bricks - 1)
                    {
                        mat.SetFloat("_ClippingPositionY", 1.0f - above_uncertainty_y);
                    }

                    // The same per-channel transfer texture binding as in the other two families.
                    if (render_volume._number_of_channels == 2)
                    {
                        mat.SetTexture(Constants.SHADER_ID_TRANSFER_TEX_1, render_volume._1d_transfer_function_texture[0]);
                        mat.SetTexture(Constants.SHADER_ID_TRANSFER_TEX_2, render_volume._1d_transfer_function_texture[1]);
                    }
                    else if (render_volume._number_of_channels == 3)
                    {
                        mat.SetTexture(Constants.SHADER_ID_TRANSFER_TEX_1, render_volume._1d_transfer_function_texture[0]);
                        mat.SetTexture(Constants.SHADER_ID_TRANSFER_TEX_2, render_volume._1d_transfer_function_texture[1]);
                        mat.SetTexture(Constants.SHADER_ID_TRANSFER_TEX_3, render_volume._1d_transfer_function_texture[2]);
                    }
                    else if (render_volume._number_of_channels == 4)
                    {
                        mat.SetTexture(Constants.SHADER_ID_TRANSFER_TEX_1, render_volume._1d_transfer_function_texture[0]);
                        mat.SetTexture(Constants.SHADER_ID_TRANSFER_TEX_2, render_volume._1d_transfer_function_texture[1]);
                        mat.SetTexture(Constants.SHADER_ID_TRANSFER_TEX_3, render_volume._1d_transfer_function_texture[2]);
                        mat.SetTexture(Constants.SHADER_ID_TRANSFER_TEX_4, render_volume._1d_transfer_function_texture[3]);
                    }

                    mesh_renderer.material = mat;

                    // Records the panel's x and y indices. The Z field, which this family does not
                    // index, gets 9999u.
                    Diva.Scene.View.Sampler.SampleXYInstance instance = render_volume._view_instance._basic_sampler_instance._xy_panels[plane_idx].AddComponent<Diva.Scene.View.Sampler.SampleXYInstance>();
                    instance._x_index = x_index;
                    instance._y_index = y_index;
                    instance._z_brick = 9999u;
                    instance._material = mesh_renderer.material;
                    render_volume._view_instance._basic_sampler_instance._xy_instance[plane_idx] = instance;

                    plane_idx++;
                }
            }

            render_volume._view_instance._basic_sampler_instance._sampler_xy.transform.SetParent(render_volume._view_instance._basic_sampler_instance._root_gameobject.transform);

            // The whole plane set starts hidden. The three families and all their panels stay
            // active beneath it, so activating the root alone is enough to show them.
            render_volume._view_instance._basic_sampler_instance._root_gameobject.SetActive(false);
        }

        /// <summary>
        /// Attaches the basic sampler's planes beside the volume's surrounding box and switches the
        /// tool on. This relies on CreateBasicSampler having run, both for the root object and for
        /// _render_volume_info.
        /// </summary>
        public void EnableBasicSampler(Diva.Volume.RenderVolume<T> render_volume)
        {

            // The root becomes a sibling of the surrounding box, under the box's parent, instead
            // of a child of the box. The box's own scale therefore does not stretch the
            // brick-sized panels.
            render_volume._view_instance._basic_sampler_instance._root_gameobject.transform.SetParent(render_volume._view_instance._basic_sampler_instance._render_volume_info._surrounding_box.transform.parent);
            // Identity scale and zero position put the root at the parent's origin, so panels laid
            // out in brick units around the origin line up with a box centred there.
            render_volume._view_instance._basic_sampler_instance._root_gameobject.transform.localScale = Vector3.one;
            render_volume._view_instance._basic_sampler_instance._root_gameobject.transform.localPosition = Vector3.zero;
            // Only the box's rotation is copied, because as a sibling the root does not inherit
            // it.
            render_volume._view_instance._basic_sampler_instance._root_gameobject.transform.localRotation = render_volume._view_instance._basic_sampler_instance._render_volume_info._surrounding_box.transform.localRotation;
            // The flag on the ViewInstance records that the tool is on, before the tool's own
            // Enable runs and its object is activated.
            render_volume._view_instance._basic_sampler_enabled = true;
            render_volume._view_instance._basic_sampler_instance.Enable();
            render_volume._view_instance._basic_sampler_instance.gameObject.SetActive(true);
        }

        /// <summary>
        /// Moves the root back under the sampler instance, clears the flag, calls Disable and
        /// deactivates the instance object, which also hides the root now parented beneath it.
        /// </summary>
        public void DisableBasicSampler(Diva.Volume.RenderVolume<T> render_volume)
        {
            render_volume._view_instance._basic_sampler_instance._root_gameobject.transform.SetParent(render_volume._view_instance._basic_sampler_instance.transform);
            render_volume._view_instance._basic_sampler_enabled = false;
            render_volume._view_instance._basic_sampler_instance.Disable();
            render_volume._view_instance._basic_sampler_instance.gameObject.SetActive(false);
        }

        /// <summary>
        /// Builds the full sampler with the same plane layout, shader choice, clipping values and
        /// per-panel components as CreateBasicSampler, but on _sampler_instance. The one addition
        /// is the channel count handed to the instance.
        /// </summary>
        private void CreateSampler(Diva.Volume.RenderVolume<T> render_volume)
        {
            // As for the basic sampler, Initialize gets the volume info that EnableSampler later
            // reads through _render_volume_info.
            render_volume._view_instance._sampler_instance.Initialize(render_volume.GetRenderVolumeInfo(), render_volume._view_instance._sampler_instance.ToString());

            // Slot order is again XY, XZ, YZ. One channel, or a two-channel volume with a bit
            // depth other than 8 or 16, leaves the slots null.
            string[] shader_names = new string[3];
            switch (render_volume._number_of_channels)
            {
                case 1:
                    break;
                case 2:
                    // _is_single_channel decides between the 1-Channel and 2-Channel shader sets
                    // even though the channel count is 2.
                    if (render_volume._is_single_channel)
                    {
                        switch (render_volume._bits_per_sample)
                        {
                            case 8:
                                shader_names[0] = "Diva/Plane Sampler XY 1-Channel";
                                shader_names[1] = "Diva/Plane Sampler XZ 1-Channel";
                                shader_names[2] = "Diva/Plane Sampler YZ 1-Channel";
                                break;
                            case 16:
                                shader_names[0] = "Diva/Plane Sampler XY 1-Channel 16-bit";
                                shader_names[1] = "Diva/Plane Sampler XZ 1-Channel 16-bit";
                                shader_names[2] = "Diva/Plane Sampler YZ 1-Channel 16-bit";
                                break;
                        }
                    }
                    else
                    {
                        switch (render_volume._bits_per_sample)
                        {
                            case 8:
                                shader_names[0] = "Diva/Plane Sampler XY 2-Channel";
                                shader_names[1] = "Diva/Plane Sampler XZ 2-Channel";
                                shader_names[2] = "Diva/Plane Sampler YZ 2-Channel";
                                break;
                            case 16:
                                shader_names[0] = "Diva/Plane Sampler XY 2-Channel 16-bit";
                                shader_names[1] = "Diva/Plane Sampler XZ 2-Channel 16-bit";
                                shader_names[2] = "Diva/Plane Sampler YZ 2-Channel 16-bit";
                                break;
                        }
                    }
                    break;
                // Three and four channels map to the same shader names. The number of bound
                // transfer textures is what differs.
                case 3:
                    shader_names[0] = "Diva/Plane Sampler XY 3or4-Channel";
                    shader_names[1] = "Diva/Plane Sampler XZ 3or4-Channel";
                    shader_names[2] = "Diva/Plane Sampler YZ 3or4-Channel";
                    break;
                case 4:
                    shader_names[0] = "Diva/Plane Sampler XY 3or4-Channel";
                    shader_names[1] = "Diva/Plane Sampler XZ 3or4-Channel";
                    shader_names[2] = "Diva/Plane Sampler YZ 3or4-Channel";
                    break;
            }

            render_volume._view_instance._sampler_instance._volume_textures = render_volume._textures;
            render_volume._view_instance._sampler_instance._transfer_function_textures = render_volume._1d_transfer_function_texture;
            // Only this sampler is given _number_of_channels; the basic sampler receives textures
            // and brick indices but no channel count.
            render_volume._view_instance._sampler_instance._number_of_channels = render_volume._number_of_channels;
            render_volume._view_instance._sampler_instance._brick_indices = render_volume._brick_indices;

            // Parked under the instance's own transform until EnableSampler moves it next to the
            // surrounding box.
            render_volume._view_instance._sampler_instance._root_gameobject.transform.SetParent(render_volume._view_instance._sampler_instance.transform);

            List<Vector3> vertices = new List<Vector3>();
            List<int> line_indices = new List<int>();
            List<Vector2> uv = new List<Vector2>();
            // Placeholders that InitializeRenderGameObject replaces through ref for every panel.
            MeshRenderer mesh_renderer = new MeshRenderer();
            MeshFilter mesh_filter = new MeshFilter();
            Mesh mesh_plane = new Mesh();
            // The same template as the basic sampler, sized from the y and z brick counts and
            // copied into a fresh Mesh per panel.
            Diva.Utilities.Volume.GenerateSamplingPlanes(render_volume._y_bricks, render_volume._z_bricks, ref vertices, ref line_indices, ref uv);

            // Half the per-axis difference between the brick grid and the box scale. Example:
            // 2×2×2 bricks with box scale (2, 1.5, 2) gives (0, 0.25, 0), lifting the whole grid
            // by a quarter unit in y.
            Vector3 volume_upper_offset = new Vector3(render_volume._x_bricks, render_volume._y_bricks, render_volume._z_bricks) - render_volume._surrounding_box.transform.localScale;
            volume_upper_offset /= 2.0f;

            //Create all sampling planes YZ
            render_volume._view_instance._sampler_instance._sampler_yz = new GameObject("YZ");
            render_volume._view_instance._sampler_instance._sampler_yz.transform.SetParent(render_volume._view_instance._sampler_instance._root_gameobject.transform);
            // Arrays are sized y_bricks·z_bricks and filled in y-major order by plane_idx.
            render_volume._view_instance._sampler_instance._yz_panels = new GameObject[render_volume._y_bricks * render_volume._z_bricks];
            render_volume._view_instance._sampler_instance._yz_instance = new Diva.Scene.View.Sampler.SampleYZInstance[render_volume._y_bricks * render_volume._z_bricks];
            int plane_idx = 0;
            for (uint y_index = 0; y_index < render_volume._y_bricks; y_index++)
            {
                for (uint z_index = 0; z_index < render_volume._z_bricks; z_index++)
                {
                    render_volume._view_instance._sampler_instance._yz_panels[plane_idx] = new GameObject($"YZ ({y_index},{z_index})");
                    Diva.Utilities.Volume.InitializeRenderGameObject(render_volume._view_instance._sampler_instance._yz_panels[plane_idx], ref mesh_filter, ref mesh_renderer);

                    mesh_plane = new Mesh();
                    mesh_plane.vertices = vertices.ToArray();
                    mesh_plane.SetIndices(line_indices.ToArray(), MeshTopology.Triangles, 0);
                    mesh_plane.uv = uv.ToArray();
                    mesh_filter.mesh = mesh_plane;

                    // The −90° turn about Y orients the YZ family, the same as in the basic
                    // sampler.
                    render_volume._view_instance._sampler_instance._yz_panels[plane_idx].transform.localEulerAngles = new Vector3(0, -90, 0);
                    // YZ panels sit on the x = −x_bricks/2 face with z reversed. Example with
                    // 2×2×2 bricks and offset (0, 0.25, 0): panel (y 1, z 0) sits at (−1,
                    // 1−1+0.25, 1−1) = (−1, 0.25, 0).
                    render_volume._view_instance._sampler_instance._yz_panels[plane_idx].transform.localPosition = new Vector3(-0.5f * render_volume._x_bricks, y_index - 0.5f * render_volume._y_bricks, (render_volume._z_bricks - 1 - z_index) - 0.5f * render_volume._z_bricks) + volume_upper_offset;
                    render_volume._view_instance._sampler_instance._yz_panels[plane_idx].transform.SetParent(render_volume._view_instance._sampler_instance._sampler_yz.transform);
                    render_volume._view_instance._sampler_instance._yz_panels[plane_idx].SetActive(true);

                    // Each YZ panel's material is built from slot 2.
                    Material mat = new Material(Shader.Find(shader_names[2]));

                    // Example: 2 y bricks with box scale y 1.5 gives 1.5 − 1 = 0.5, so the top row
                    // gets _ClippingPositionY = 0.5. A box that fills its last brick exactly gives
                    // 1 − 1 = 0.
                    float above_uncertainty_y = render_volume._surrounding_box.transform.localScale.y - (render_volume._y_bricks - 1);
                    float above_uncertainty_z = render_volume._surrounding_box.transform.localScale.z - (render_volume._z_bricks - 1);
                    if (y_index == render_volume._y_bricks - 1)
                    {
                        mat.SetFloat("_ClippingPositionY", 1.0f - above_uncertainty_y);
                    }
                    // Loop index 0 is the highest-z brick, because of the reversed placement, so
                    // it takes the Z clipping value.
                    if (z_index == 0)
                    {
                        mat.SetFloat("_ClippingPositionZ", 1.0f - above_uncertainty_z);
                    }

                    // 2, 3 or 4 transfer textures are bound according to the channel count, and
                    // the texture array must be at least that long.
                    if (render_volume._number_of_channels == 2)
                    {
                        mat.SetTexture(Constants.SHADER_ID_TRANSFER_TEX_1, render_volume._1d_transfer_function_texture[0]);
                        mat.SetTexture(Constants.SHADER_ID_TRANSFER_TEX_2, render_volume._1d_transfer_function_texture[1]);
                    }
                    else if (render_volume._number_of_channels == 3)
                    {
                        mat.SetTexture(Constants.SHADER_ID_TRANSFER_TEX_1, render_volume._1d_transfer_function_texture[0]);
                        mat.SetTexture(Constants.SHADER_ID_TRANSFER_TEX_2, render_volume._1d_transfer_function_texture[1]);
                        mat.SetTexture(Constants.SHADER_ID_TRANSFER_TEX_3, render_volume._1d_transfer_function_texture[2]);
                    }
                    else if (render_volume._number_of_channels == 4)
                    {
                        mat.SetTexture(Constants.SHADER_ID_TRANSFER_TEX_1, render_volume._1d_transfer_function_texture[0]);
                        mat.SetTexture(Constants.SHADER_ID_TRANSFER_TEX_2, render_volume._1d_transfer_function_texture[1]);
                        mat.SetTexture(Constants.SHADER_ID_TRANSFER_TEX_3, render_volume._1d_transfer_function_texture[2]);
                        mat.SetTexture(Constants.SHADER_ID_TRANSFER_TEX_4, render_volume._1d_transfer_function_texture[3]);
                    }

                    mesh_renderer.material = mat;

                    // The YZ component stores its y index and reversed z index. Its X field gets
                    // the fixed value 9999u.
                    Diva.Scene.View.Sampler.SampleYZInstance instance = render_volume._view_instance._sampler_instance._yz_panels[plane_idx].AddComponent<Diva.Scene.View.Sampler.SampleYZInstance>();
                    instance._x_brick = 9999u;
                    instance._y_index = y_index;
                    instance._z_index = render_volume._z_bricks - 1 - z_index;
                    instance._material = mesh_renderer.material;
                    render_volume._view_instance._sampler_instance._yz_instance[plane_idx] = instance;

                    plane_idx++;
                }
            }

            render_volume._view_instance._sampler_instance._sampler_yz.transform.SetParent(render_volume._view_instance._sampler_instance._root_gameobject.transform);

            //Create all sampling planes XZ
            render_volume._view_instance._sampler_instance._sampler_xz = new GameObject("XZ");
            // XZ container under the same root.
            render_volume._view_instance._sampler_instance._sampler_xz.transform.SetParent(render_volume._view_instance._sampler_instance._root_gameobject.transform);
            // Arrays are sized x_bricks·z_bricks and filled x-major.
            render_volume._view_instance._sampler_instance._xz_panels = new GameObject[render_volume._x_bricks * render_volume._z_bricks];
            render_volume._view_instance._sampler_instance._xz_instance = new Diva.Scene.View.Sampler.SampleXZInstance[render_volume._x_bricks * render_volume._z_bricks];
            plane_idx = 0;
            for (uint x_index = 0; x_index < render_volume._x_bricks; x_index++)
            {
                for (uint z_index = 0; z_index < render_volume._z_bricks; z_index++)
                {
                    render_volume._view_instance._sampler_instance._xz_panels[plane_idx] = new GameObject($"XZ ({x_index},{z_index})");
                    Diva.Utilities.Volume.InitializeRenderGameObject(render_volume._view_instance._sampler_instance._xz_panels[plane_idx], ref mesh_filter, ref mesh_renderer);

                    mesh_plane = new Mesh();
                    mesh_plane.vertices = vertices.ToArray();
                    mesh_plane.SetIndices(line_indices.ToArray(), MeshTopology.Triangles, 0);
                    mesh_plane.uv = uv.ToArray();
                    mesh_filter.mesh = mesh_plane;

                    // 90° about X, as in the basic sampler's XZ family.
                    render_volume._view_instance._sampler_instance._xz_panels[plane_idx].transform.localEulerAngles = new Vector3(90, 0, 0);
                    // Bottom face y = −y_bricks/2, with the z placement reversed so that loop
                    // index 0 is at the highest z.
                    render_volume._view_instance._sampler_instance._xz_panels[plane_idx].transform.localPosition = new Vector3(x_index - 0.5f * render_volume._x_bricks, -0.5f * render_volume._y_bricks, (render_volume._z_bricks - 1 - z_index) - 0.5f * render_volume._z_bricks) + volume_upper_offset;
                    render_volume._view_instance._sampler_instance._xz_panels[plane_idx].transform.SetParent(render_volume._view_instance._sampler_instance._sampler_xz.transform);
                    render_volume._view_instance._sampler_instance._xz_panels[plane_idx].SetActive(true);

                    // Each XZ panel's material is built from slot 1.
                    Material mat = new Material(Shader.Find(shader_names[1]));

                    float above_uncertainty_x = render_volume._surrounding_box.transform.localScale.x - (render_volume._x_bricks - 1);
                    float above_uncertainty_z = render_volume._surrounding_box.transform.localScale.z - (render_volume._z_bricks - 1);
                    // The last x column gets the X clipping value, and z_index 0 (the highest z)
                    // gets the Z value.
                    if (x_index == render_volume._x_bricks - 1)
                    {
                        mat.SetFloat("_ClippingPositionX", 1.0f - above_uncertainty_x);
                    }
                    if (z_index == 0)
                    {
                        mat.SetFloat("_ClippingPositionZ", 1.0f - above_uncertainty_z);
                    }

                    if (render_volume._number_of_channels == 2)
                    {
                        mat.SetTexture(Constants.SHADER_ID_TRANSFER_TEX_1, render_volume._1d_transfer_function_texture[0]);
                        mat.SetTexture(Constants.SHADER_ID_TRANSFER_TEX_2, render_volume._1d_transfer_function_texture[1]);
                    }
                    else if (render_volume._number_of_channels == 3)
                    {
                        mat.SetTexture(Constants.SHADER_ID_TRANSFER_TEX_1, render_volume._1d_transfer_function_texture[0]);
                        mat.SetTexture(Constants.SHADER_ID_TRANSFER_TEX_2, render_volume._1d_transfer_function_texture[1]);
                        mat.SetTexture(Constants.SHADER_ID_TRANSFER_TEX_3, render_volume._1d_transfer_function_texture[2]);
                    }
                    else if (render_volume._number_of_channels == 4)
                    {
                        mat.SetTexture(Constants.SHADER_ID_TRANSFER_TEX_1, render_volume._1d_transfer_function_texture[0]);
                        mat.SetTexture(Constants.SHADER_ID_TRANSFER_TEX_2, render_volume._1d_transfer_function_texture[1]);
                        mat.SetTexture(Constants.SHADER_ID_TRANSFER_TEX_3, render_volume._1d_transfer_function_texture[2]);
                        mat.SetTexture(Constants.SHADER_ID_TRANSFER_TEX_4, render_volume._1d_transfer_function_texture[3]);
                    }

                    mesh_renderer.material = mat;

                    // Records the x index and reversed z index. The Y field gets 9999u.
                    Diva.Scene.View.Sampler.SampleXZInstance instance = render_volume._view_instance._sampler_instance._xz_panels[plane_idx].AddComponent<Diva.Scene.View.Sampler.SampleXZInstance>();
                    instance._x_index = x_index;
                    instance._y_brick = 9999u;
                    instance._z_index = render_volume._z_bricks - 1 - z_index;
                    instance._material = mesh_renderer.material;
                    render_volume._view_instance._sampler_instance._xz_instance[plane_idx] = instance;

                    plane_idx++;
                }
            }

            render_volume._view_instance._sampler_instance._sampler_xz.transform.SetParent(render_volume._view_instance._sampler_instance._root_gameobject.transform);

            //Create all sampling planes XY
            render_volume._view_instance._sampler_instance._sampler_xy = new GameObject("XY");
            // XY container under the same root.
            render_volume._view_instance._sampler_instance._sampler_xy.transform.SetParent(render_volume._view_instance._sampler_instance._root_gameobject.transform);
            // Arrays are sized x_bricks·y_bricks and filled x-major.
            render_volume._view_instance._sampler_instance._xy_panels = new GameObject[render_volume._x_bricks * render_volume._y_bricks];
            render_volume._view_instance._sampler_instance._xy_instance = new Diva.Scene.View.Sampler.SampleXYInstance[render_volume._x_bricks * render_volume._y_bricks];
            plane_idx = 0;
            for (uint x_index = 0; x_index < render_volume._x_bricks; x_index++)
            {
                for (uint y_index = 0; y_index < render_volume._y_bricks; y_index++)
                {
                    render_volume._view_instance._sampler_instance._xy_panels[plane_idx] = new GameObject($"XY ({x_index},{y_index})");
                    Diva.Utilities.Volume.InitializeRenderGameObject(render_volume._view_instance._sampler_instance._xy_panels[plane_idx], ref mesh_filter, ref mesh_renderer);

                    mesh_plane = new Mesh();
                    mesh_plane.vertices = vertices.ToArray();
                    mesh_plane.SetIndices(line_indices.ToArray(), MeshTopology.Triangles, 0);
                    mesh_plane.uv = uv.ToArray();
                    mesh_filter.mesh = mesh_plane;

                    // No rotation. The panels sit on the back face z = −z_bricks/2, with x and y
                    // in forward order.
                    render_volume._view_instance._sampler_instance._xy_panels[plane_idx].transform.localPosition = new Vector3(x_index - 0.5f * render_volume._x_bricks, y_index - 0.5f * render_volume._y_bricks, -0.5f * render_volume._z_bricks) + volume_upper_offset;
                    render_volume._view_instance._sampler_instance._xy_panels[plane_idx].transform.SetParent(render_volume._view_instance._sampler_instance._sampler_xy.transform);
                    render_volume._view_instance._sampler_instance._xy_panels[plane_idx].SetActive(true);

                    // Each XY panel's material is built from slot 0.
                    Material mat = new Material(Shader.Find(shader_names[0]));

                    float above_uncertainty_x = render_volume._surrounding_box.transform.localScale.x - (render_volume._x_bricks - 1);
                    float above_uncertainty_y = render_volume._surrounding_box.transform.localScale.y - (render_volume._y_bricks - 1);

                    // The last x column and the last y row receive the clipping values. The corner
                    // panel receives both.
                    if (x_index == render_volume._x_bricks - 1)
                    {
                        mat.SetFloat("_ClippingPositionX", 1.0f - above_uncertainty_x);
                    }
                    if (y_index == render_volume._y_bricks - 1)
                    {
                        mat.SetFloat("_ClippingPositionY", 1.0f - above_uncertainty_y);
                    }

                    if (render_volume._number_of_channels == 2)
                    {
                        mat.SetTexture(Constants.SHADER_ID_TRANSFER_TEX_1, render_volume._1d_transfer_function_texture[0]);
                        mat.SetTexture(Constants.SHADER_ID_TRANSFER_TEX_2, render_volume._1d_transfer_function_texture[1]);
                    }
                    else if (render_volume._number_of_channels == 3)
                    {
                        mat.SetTexture(Constants.SHADER_ID_TRANSFER_TEX_1, render_volume._1d_transfer_function_texture[0]);
                        mat.SetTexture(Constants.SHADER_ID_TRANSFER_TEX_2, render_volume._1d_transfer_function_texture[1]);
                        mat.SetTexture(Constants.SHADER_ID_TRANSFER_TEX_3, render_volume._1d_transfer_function_texture[2]);
                    }
                    else if (render_volume._number_of_channels == 4)
                    {
                        mat.SetTexture(Constants.SHADER_ID_TRANSFER_TEX_1, render_volume._1d_transfer_function_texture[0]);
                        mat.SetTexture(Constants.SHADER_ID_TRANSFER_TEX_2, render_volume._1d_transfer_function_texture[1]);
                        mat.SetTexture(Constants.SHADER_ID_TRANSFER_TEX_3, render_volume._1d_transfer_function_texture[2]);
                        mat.SetTexture(Constants.SHADER_ID_TRANSFER_TEX_4, render_volume._1d_transfer_function_texture[3]);
                    }

                    mesh_renderer.material = mat;

                    // Records the x and y indices. The Z field gets 9999u.
                    Diva.Scene.View.Sampler.SampleXYInstance instance = render_volume._view_instance._sampler_instance._xy_panels[plane_idx].AddComponent<Diva.Scene.View.Sampler.SampleXYInstance>();
                    instance._x_index = x_index;
                    instance._y_index = y_index;
                    instance._z_brick = 9999u;
                    instance._material = mesh_renderer.material;
                    render_volume._view_instance._sampler_instance._xy_instance[plane_idx] = instance;

                    plane_idx++;
                }
            }

            render_volume._view_instance._sampler_instance._sampler_xy.transform.SetParent(render_volume._view_instance._sampler_instance._root_gameobject.transform);

            // The full sampler also starts hidden, until EnableSampler.
            render_volume._view_instance._sampler_instance._root_gameobject.SetActive(false);
        }

        /// <summary>
        /// Same steps as EnableBasicSampler applied to the full sampler: move the root beside the
        /// box, reset scale and position, copy the box's rotation, set the flag, then Enable and
        /// activate.
        /// </summary>
        public void EnableSampler(Diva.Volume.RenderVolume<T> v)
        {
            // Parenting to the box's parent rather than to the box keeps the box's scale off the
            // brick-unit panels.
            v._view_instance._sampler_instance._root_gameobject.transform.SetParent(v._view_instance._sampler_instance._render_volume_info._surrounding_box.transform.parent);
            v._view_instance._sampler_instance._root_gameobject.transform.localScale = Vector3.one;
            v._view_instance._sampler_instance._root_gameobject.transform.localPosition = Vector3.zero;
            v._view_instance._sampler_instance._root_gameobject.transform.localRotation = v._view_instance._sampler_instance._render_volume_info._surrounding_box.transform.localRotation;
            v._view_instance._sampler_enabled = true;
            v._view_instance._sampler_instance.Enable();
            v._view_instance._sampler_instance.gameObject.SetActive(true);
        }

        /// <summary>
        /// Reverses EnableSampler. The root goes back under the instance before the instance object
        /// is deactivated, so the root is hidden along with it.
        /// </summary>
        public void DisableSampler(Diva.Volume.RenderVolume<T> v)
        {
            v._view_instance._sampler_instance._root_gameobject.transform.SetParent(v._view_instance._sampler_instance.transform);
            v._view_instance._sampler_enabled = false;
            v._view_instance._sampler_instance.Disable();
            v._view_instance._sampler_instance.gameObject.SetActive(false);
        }

        /// <summary>
        /// Forwards to the sampler instance. No flag on the ViewInstance changes.
        /// </summary>
        public void ResetSampler(Diva.Volume.RenderVolume<T> v)
        {
            v._view_instance._sampler_instance.Reset();
        }

        /// <summary>
        /// The three toggle methods forward to the sampler's per-axis toggles and touch no state on
        /// the manager or the ViewInstance.
        /// </summary>
        public void SamplerToggleX(Diva.Volume.RenderVolume<T> v)
        {
            v._view_instance._sampler_instance.ToggleX();
        }

        public void SamplerToggleY(Diva.Volume.RenderVolume<T> v)
        {
            v._view_instance._sampler_instance.ToggleY();
        }

        public void SamplerToggleZ(Diva.Volume.RenderVolume<T> v)
        {
            v._view_instance._sampler_instance.ToggleZ();
        }

        /// <summary>
        /// Initializes the flashlight tool and hides its _flashlight object right away, so a new
        /// view starts without a visible flashlight.
        /// </summary>
        private void CreateFlashlight(Diva.Volume.RenderVolume<T> render_volume)
        {
            render_volume._view_instance._flashlight_instance.Initialize(render_volume.GetRenderVolumeInfo(), render_volume._view_instance._flashlight_instance.ToString());
            render_volume._view_instance._flashlight_instance._flashlight.SetActive(false);
        }

        /// <summary>
        /// Calls the tool's Enable before activating its object, then records the flag. Disable
        /// runs the same steps in the same order.
        /// </summary>
        public void EnableFlashlight(Diva.Volume.RenderVolume<T> render_volume)
        {
            render_volume._view_instance._flashlight_instance.Enable();
            render_volume._view_instance._flashlight_instance.gameObject.SetActive(true);
            render_volume._view_instance._flashlight_enabled = true;
        }

        public void DisableFlashlight(Diva.Volume.RenderVolume<T> render_volume)
        {
            render_volume._view_instance._flashlight_instance.Disable();
            render_volume._view_instance._flashlight_instance.gameObject.SetActive(false);
            render_volume._view_instance._flashlight_enabled = false;
        }

        /// <summary>
        /// Forwards to the flashlight instance. The enabled flag is left unchanged.
        /// </summary>
        public void ResetFlashlight(Diva.Volume.RenderVolume<T> render_volume)
        {
            render_volume._view_instance._flashlight_instance.Reset();
        }

        /// <summary>
        /// Builds three unit line segments, one per axis, under the tracker's root object, and
        /// leaves the root inactive until EnableTracker.
        /// </summary>
        private void CreateTracker(Diva.Volume.RenderVolume<T> render_volume)
        {
            render_volume._view_instance._tracker_instance.Initialize(render_volume.GetRenderVolumeInfo(), render_volume._view_instance._tracker_instance.ToString());

            List<Vector3> vertices = new List<Vector3>();
            List<int> line_indices = new List<int>();
            MeshRenderer mesh_renderer = new MeshRenderer();
            MeshFilter mesh_filter = new MeshFilter();
            Mesh mesh_plane = new Mesh();
            // A single "Diva/Line" material instance is shared by all three tracker lines.
            Material material = new Material(Shader.Find("Diva/Line"));

            // The root is parented under the tracker instance before the lines are attached to it.
            render_volume._view_instance._tracker_instance._root_gameobject.transform.SetParent(render_volume._view_instance._tracker_instance.transform);

            // Tracker X
            vertices.Clear();
            // The vertex and index lists are shared between the three axes, so they are emptied
            // before each line is built.
            line_indices.Clear();
            GameObject tracker_x = new GameObject("Tracker X");
            // A segment of length 1 centred on the origin, from −0.5 to 0.5 along X. Y and Z use
            // the same extent on their own axes.
            vertices.Add(new Vector3(-0.5f, 0, 0));
            vertices.Add(new Vector3(0.5f, 0, 0));
            line_indices.Add(0);
            line_indices.Add(1);
            Diva.Utilities.Volume.InitializeRenderGameObject(tracker_x, ref mesh_filter, ref mesh_renderer);
            mesh_plane = new Mesh();
            mesh_plane.vertices = vertices.ToArray();
            // Lines topology reads the indices in pairs, so the pair (0, 1) draws one segment
            // between the two vertices.
            mesh_plane.SetIndices(line_indices.ToArray(), MeshTopology.Lines, 0);
            mesh_filter.mesh = mesh_plane;
            // Identity scale and zero position. The tracker instance is expected to move or scale
            // the lines afterwards.
            tracker_x.transform.localScale = Vector3.one;
            tracker_x.transform.localPosition = Vector3.zero;
            mesh_renderer.material = material;
            tracker_x.SetActive(true);

            // Kept as _tracker_x so the tracker instance can address the X line directly. Y and Z
            // are stored the same way below.
            render_volume._view_instance._tracker_instance._tracker_x = tracker_x;
            render_volume._view_instance._tracker_instance._tracker_x.transform.SetParent(render_volume._view_instance._tracker_instance._root_gameobject.transform);

            // Tracker Y
            vertices.Clear();
            line_indices.Clear();
            GameObject tracker_y = new GameObject("Tracker Y");
            vertices.Add(new Vector3(0, -0.5f, 0));
            vertices.Add(new Vector3(0, 0.5f, 0));
            line_indices.Add(0);
            line_indices.Add(1);
            // Same ref hand-off as for X: this call fills mesh_filter and mesh_renderer for the Y
            // line.
            Diva.Utilities.Volume.InitializeRenderGameObject(tracker_y, ref mesh_filter, ref mesh_renderer);
            mesh_plane = new Mesh();
            mesh_plane.vertices = vertices.ToArray();
            mesh_plane.SetIndices(line_indices.ToArray(), MeshTopology.Lines, 0);
            mesh_filter.mesh = mesh_plane;
            tracker_y.transform.localScale = Vector3.one;
            tracker_y.transform.localPosition = Vector3.zero;
            mesh_renderer.material = material;
            tracker_y.SetActive(true);

            render_volume._view_instance._tracker_instance._tracker_y = tracker_y;
            render_volume._view_instance._tracker_instance._tracker_y.transform.SetParent(render_volume._view_instance._tracker_instance._root_gameobject.transform);

            // Tracker Z
            vertices.Clear();
            line_indices.Clear();
            GameObject tracker_z = new GameObject("Tracker Z");
            vertices.Add(new Vector3(0, 0, -0.5f));
            vertices.Add(new Vector3(0, 0, 0.5f));
            line_indices.Add(0);
            line_indices.Add(1);
            // Fills mesh_filter and mesh_renderer for the Z line.
            Diva.Utilities.Volume.InitializeRenderGameObject(tracker_z, ref mesh_filter, ref mesh_renderer);
            mesh_plane = new Mesh();
            mesh_plane.vertices = vertices.ToArray();
            mesh_plane.SetIndices(line_indices.ToArray(), MeshTopology.Lines, 0);
            mesh_filter.mesh = mesh_plane;
            tracker_z.transform.localScale = Vector3.one;
            tracker_z.transform.localPosition = Vector3.zero;
            mesh_renderer.material = material;
            tracker_z.SetActive(true);

            render_volume._view_instance._tracker_instance._tracker_z = tracker_z;
            render_volume._view_instance._tracker_instance._tracker_z.transform.SetParent(render_volume._view_instance._tracker_instance._root_gameobject.transform);

            render_volume._view_instance._tracker_instance.transform.SetParent(render_volume._view_instance._tracker_instance._root_gameobject.transform);
            // The tracker starts hidden. EnableTracker activates the root.
            render_volume._view_instance._tracker_instance._root_gameobject.SetActive(false);
        }

        /// <summary>
        /// image_data is stored before the root is activated and Enable is called, so the tracker
        /// sees the new data as soon as it is enabled. No flag on the ViewInstance is set for the
        /// tracker.
        /// </summary>
        public void EnableTracker(Diva.Volume.RenderVolume<T> v, byte[] image_data)
        {
            v._view_instance._tracker_instance._image_data = image_data;
            v._view_instance._tracker_instance._root_gameobject.SetActive(true);
            v._view_instance._tracker_instance.Enable();
        }

        /// <summary>
        /// Calls Disable first and then hides the root, the reverse of EnableTracker's order.
        /// </summary>
        public void DisableTracker(Diva.Volume.RenderVolume<T> v)
        {
            v._view_instance._tracker_instance.Disable();
            v._view_instance._tracker_instance._root_gameobject.SetActive(false);
        }

        public void ResetTracker(Diva.Volume.RenderVolume<T> v)
        {
            v._view_instance._tracker_instance.Reset();
        }

        /// <summary>
        /// Grids, scaler, orientation label, desktop clipper, screen capture and projections only
        /// pass the volume info and their own ToString text to Initialize. They build no geometry
        /// here.
        /// </summary>
        private void CreateGrids(Diva.Volume.RenderVolume<T> v)
        {
            v._view_instance._grids_instance.Initialize(v.GetRenderVolumeInfo(), v._view_instance._grids_instance.ToString());
        }

        private void CreateScaler(Diva.Volume.RenderVolume<T> render_volume)
        {
            render_volume._view_instance._scaler_instance.Initialize(render_volume.GetRenderVolumeInfo(), render_volume._view_instance._scaler_instance.ToString());
        }

        private void CreateOrientationLabel(Diva.Volume.RenderVolume<T> render_volume)
        {
            render_volume._view_instance._orientation_label_instance.Initialize(render_volume.GetRenderVolumeInfo(), render_volume._view_instance._orientation_label_instance.ToString());
        }

        /// <summary>
        /// The desktop clipper has no Enable or Disable method in this class, only this
        /// initialization.
        /// </summary>
        private void CreateDesktopClipper(Diva.Volume.RenderVolume<T> render_volume)
        {
            render_volume._view_instance._desktop_clipper_instance.Initialize(render_volume.GetRenderVolumeInfo(), render_volume._view_instance._desktop_clipper_instance.ToString());
        }

        private void CreateBasicClipper(Diva.Volume.RenderVolume<T> render_volume)
        {
            render_volume._view_instance._basic_clipper_instance.Initialize(render_volume.GetRenderVolumeInfo(), render_volume._view_instance._basic_clipper_instance.ToString());
        }

        /// <summary>
        /// Same three steps as the other tools: the tool's Enable, activation of its object, and
        /// the flag on the ViewInstance.
        /// </summary>
        public void EnableBasicClipper(Diva.Volume.RenderVolume<T> render_volume)
        {
            render_volume._view_instance._basic_clipper_instance.Enable();
            render_volume._view_instance._basic_clipper_instance.gameObject.SetActive(true);
            render_volume._view_instance._basic_clipper_enabled = true;
        }

        /// <summary>
        /// Clears _basic_clipper_enabled after deactivating the object.
        /// </summary>
        public void DisableBasicClipper(Diva.Volume.RenderVolume<T> render_volume)
        {
            render_volume._view_instance._basic_clipper_instance.Disable();
            render_volume._view_instance._basic_clipper_instance.gameObject.SetActive(false);
            render_volume._view_instance._basic_clipper_enabled = false;
        }

        /// <summary>
        /// Forwards to the basic clipper. The enabled flag is left unchanged.
        /// </summary>
        public void ResetBasicClipper(Diva.Volume.RenderVolume<T> render_volume)
        {
            render_volume._view_instance._basic_clipper_instance.Reset();
        }

        private void CreateClipper(Diva.Volume.RenderVolume<T> render_volume)
        {
            render_volume._view_instance._clipper_instance.Initialize(render_volume.GetRenderVolumeInfo(), render_volume._view_instance._clipper_instance.ToString());
        }

        /// <summary>
        /// Enables the full clipper, activates its object and sets _clipper_enabled.
        /// </summary>
        public void EnableClipper(Diva.Volume.RenderVolume<T> render_volume)
        {
            render_volume._view_instance._clipper_instance.Enable();
            render_volume._view_instance._clipper_instance.gameObject.SetActive(true);
            render_volume._view_instance._clipper_enabled = true;
        }

        /// <summary>
        /// Reverses EnableClipper in the same order.
        /// </summary>
        public void DisableClipper(Diva.Volume.RenderVolume<T> render_volume)
        {
            render_volume._view_instance._clipper_instance.Disable();
            render_volume._view_instance._clipper_instance.gameObject.SetActive(false);
            render_volume._view_instance._clipper_enabled = false;
        }

        public void ResetClipper(Diva.Volume.RenderVolume<T> render_volume)
        {
            render_volume._view_instance._clipper_instance.Reset();
        }

        private void CreateScreenCapture(Diva.Volume.RenderVolume<T> v)
        {
            v._view_instance._screen_captures_instance.Initialize(v.GetRenderVolumeInfo(), v._view_instance._screen_captures_instance.ToString());
        }

        private void CreateProjections(Diva.Volume.RenderVolume<T> render_volume)
        {
            render_volume._view_instance._projections_instance.Initialize(render_volume.GetRenderVolumeInfo(), render_volume._view_instance._projections_instance.ToString());
        }

        /// <summary>
        /// The source volume and controller index pass straight to the projections instance. Unlike
        /// the other tools, its GameObject's active state is not changed here, only the flag.
        /// </summary>
        public void EnableProjections(Diva.Volume.Volume volume, Diva.Volume.RenderVolume<T> render_volume, uint controller_index)
        {
            render_volume._view_instance._projections_instance.Enable(volume, controller_index);
            render_volume._view_instance._projections_enabled = true;
        }

        /// <summary>
        /// Calls Disable and clears the flag, again without deactivating the GameObject.
        /// </summary>
        public void DisableProjections(Diva.Volume.RenderVolume<T> render_volume)
        {
            render_volume._view_instance._projections_instance.Disable();
            render_volume._view_instance._projections_enabled = false;
        }

        public void ResetProjections(Diva.Volume.RenderVolume<T> v)
        {
            v._view_instance._projections_instance.Reset();
        }

        /// <summary>
        /// Destroys the projection overlay widget, the ViewInstance component and the view
        /// GameObject, whose children go with it. Unity carries out Destroy at the end of the
        /// current frame, so these objects still exist until then.
        /// </summary>
        public void Destroy(Diva.Volume.RenderVolume<T> render_volume)
        {
            GameObject.Destroy(render_volume._view_instance._projections_instance._projection_overlay_widget_go);
            GameObject.Destroy(render_volume._view_instance);
            GameObject.Destroy(render_volume._view_instance.gameObject);
        }

        public T GetCurrentVolume()
        {
            return _id;
        }

        /// <summary>
        /// Maps the controller state to the matching Enable call. Any state not listed does
        /// nothing. Projections are not listed because EnableProjections also needs a volume and a
        /// controller index.
        /// </summary>
        public void EnableState(Diva.Volume.RenderVolume<T> render_volume, ControllerState controller_state)
        {
            switch (controller_state)
            {
                case ControllerState.BasicClipper:
                    EnableBasicClipper(render_volume);
                    break;
                case ControllerState.Clipper:
                    EnableClipper(render_volume);
                    break;
                case ControllerState.BasicSampler:
                    EnableBasicSampler(render_volume);
                    break;
                case ControllerState.Sampler:
                    EnableSampler(render_volume);
                    break;
                case ControllerState.Flashlight:
                    EnableFlashlight(render_volume);
                    break;
            }
        }

        /// <summary>
        /// Maps the controller state to the matching Disable call, including Projections. Any other
        /// state does nothing.
        /// </summary>
        public void DisableState(Diva.Volume.RenderVolume<T> render_volume, ControllerState controller_state)
        {
            switch (controller_state)
            {
                case ControllerState.BasicClipper:
                    DisableBasicClipper(render_volume);
                    break;
                case ControllerState.Clipper:
                    DisableClipper(render_volume);
                    break;
                case ControllerState.BasicSampler:
                    DisableBasicSampler(render_volume);
                    break;
                case ControllerState.Sampler:
                    DisableSampler(render_volume);
                    break;
                case ControllerState.Flashlight:
                    DisableFlashlight(render_volume);
                    break;
                case ControllerState.Projections:
                    DisableProjections(render_volume);
                    break;
            }
        }
    }
}
