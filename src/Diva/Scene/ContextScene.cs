/*
 * Builds the shared scene state for volume rendering and VR interaction, then exposes per-volume
 * settings keyed by RenderResourceHandle. The constructor must run first: it turns on the camera
 * depth texture, hooks the post-render swap, loads the room, sizes the brick and texture pools
 * from reported memory, finds the ray-marcher shaders, builds cube meshes and fills a table of
 * controller states, then the volume menu, indicator arrow and managers. Each public setter checks
 * that the handle is a Volume, looks it up in _render_volumes by _system_id and returns -1 if that
 * fails or 0 once done. Most setters push values into the volume's per-brick VolumeShaderUpdate
 * array; the rest set components on the volume's parent GameObject.
 */
using System.Collections.Generic;

// Unity
using UnityEngine;

using Valve.VR;
using WindowsInput;
using WindowsInput.Native;

//DICOM
using Dicom;
using Dicom.Imaging;


// CUSTOM UTILITIES
using Diva.Events;
using Diva.Utilities;


// DIVA
using Diva.Volume;
using Diva.Scene.Volume;
using Diva.Interface;

namespace Diva.Scene {
    public partial class ContextScene<T> where T : Diva.Volume.Volume {

        // SteamVR Camera rig
        public GameObject _steamvr_camera_rig_gameobject;

        // left controller
        private GameObject _left_controller;
        private SteamVR_Behaviour_Pose _left_steam_vr_behaviour_pose;

        // right controller
        private GameObject _right_controller;
        private SteamVR_Behaviour_Pose _right_steam_vr_behaviour_pose;
        
        // controller states
        private ControllerCallback _default_vr_controller_state;
        private ControllerCallback _scaler_vr_controller_state;
        private ControllerInteractionManager _controller_interaction_manager;
        /// <summary>
        /// Maps each ControllerState to its callback set; the constructor fills it once per state
        /// with Dictionary.Add, so a repeated key would throw, and the volume menu buttons look
        /// entries up from it afterwards.
        /// </summary>
        private Dictionary<ControllerState, ControllerCallback> _controller_states;

        //indicator arrow
        public Diva.Scene.IndicatorArrow.IndicatorArrow<T> _indicator_arrow;

        //raycast dummy
        private List<GameObject> _vr_render_dummy;

        // Volume Menu Widget
        public VolumeMenuWidget<T> _volume_menu;
        /// <summary>
        /// Module managers; the constructor creates them last, after the controller states and
        /// volume menu exist.
        /// </summary>
        public Diva.Scene.Default.DefaultManager<T> _default_manager;
        public Diva.Scene.View.ViewManager<T> _view_manager;
        public Diva.Scene.Measure.MeasureManager<T> _measure_manager;
        public Diva.Scene.Interact.InteractManager<T> _interact_manager;
        public Diva.Scene.Film.FilmManager<T> _film_manager;

        // bricks
        private int _size_of_brick_pool = 1024;
        /// <summary>
        /// Edge length in voxels of one brick; the constructor uses it as the size of every 3D
        /// texture in the brick texture pool.
        /// </summary>
        private const uint _brick_size = 64;

        private const float _brick_size_f = 64.0f;
        private const uint _brick_render_overlap = 1;

        private const float _min_intensity_threshold_percentage = .05f;

        private const float _fill_threshold_percentage = .08f;

        // pools
        private GameObjectPool _go_pool;
        /// <summary>
        /// Holds one 64×64×64 RGBA32 texture per brick slot; at 4 bytes per voxel each texture is
        /// 64 × 64 × 64 × 4 = 1,048,576 bytes.
        /// </summary>
        private Texture3DPool _32bit_texture_pool;
        /// <summary>
        /// Holds the per-volume transfer function lookup textures; the constructor creates 128 of
        /// them.
        /// </summary>
        private Texture2DPool _transfer_function_texture_pool;

        // volume setter
        /// <summary>
        /// <para> SetVolume is a MonoBehaviour class that needs to be added to a GameObject. 
        /// This is an unfortunate side effect of using Unity as a renderer, since Unity expects 
        /// a lot of its Behaviours to be attached to a GameObject in order for it to work. </para>
        /// </summary>
        private SetVolume _set_volume;

        // shaders
        private Shader[] _shaders;
        /// <summary>
        /// Kept apart from _shaders: the 16-bit two-channel ray marcher has no slot in that array.
        /// </summary>
        private Shader _16_bit_2_channels_shader;

        // meshes
        private Mesh _cube;
        /// <summary>
        /// Shares the cube vertices but is indexed as lines, giving a wireframe box rather than a
        /// solid cube.
        /// </summary>
        private Mesh _line_cube;

        // render volumes
        public List<RenderVolume<T>> _render_volumes;
        private List<RenderVolume<T>> _volumes_to_swap;
        /// <summary>
        /// Component added to the main camera in the constructor; its OnPostRenderEvent is wired to
        /// PerformSwap.
        /// </summary>
        private PostRenderTextureSwap _post_render_texture_swap;

        // Game Objects
        private GameObject _scene_context_gameobject;
        /// <summary>
        /// VRSwitcher on the "Scene" GameObject; its enable and disable events are forwarded
        /// through RelayEnableEvent and RelayDisableEvent.
        /// </summary>
        private VRSwitcher _scene_context;

        /// <summary>
        /// Room prefab loaded from Resources; _room is the instance placed in the scene and _floor
        /// is its child named "Floor".
        /// </summary>
        private GameObject _room_prefab;
        private GameObject _room;
        private GameObject _floor;
        public string _open_path_trajectory;

        // material to use for drawing vr line lines
        private Material _line_material = new Material(Shader.Find("Diva/Line"));

        // all the icon contents for files in the Resources folder (not including the Resources folder subfolders)
        private IconCache _icon_cache;

        // camera rig prefab
        private GameObject _camera_rig_prefab;

        public event NoParametersEventHandler OnVREnabled;
        public event NoParametersEventHandler OnVRDisabled;

        public event RenderResourceHandleEnumObjectEventHandler OnUpdateWidgetPanelData;
        public event RenderResourceHandleObjectEventHandler OnCounterPanelUpdate;
        public event RenderResourceHandleObjectEventHandler OnPointCloudTrajectoryPanelUpdate;
        public event RenderResourceHandleObjectEventHandler OnVolumetryPanelUpdate;
        public event RenderResourceHandleObjectEventHandler OnRulerPanelUpdate;
        public event RenderResourceHandleObjectEventHandler OnSelectorPanelUpdate;
        public event RenderResourceHandleObjectEventHandler OnTaggerPanelUpdate;
        public event RenderResourceHandleObjectObjectEventHandler OnSplinePanelUpdate;
        public event RenderResourceHandleObjectObjectEventHandler OnScreenCapturePanelUpdate;
        public event RenderResourceHandleObjectObjectEventHandler OnSaveScreenCaptureToPNG;
        public event RenderResourceHandleEventHandler OnPlayerPlay;
        public event RenderResourceHandleEventHandler OnPlayerPause;
        public event RenderResourceHandleEventHandler OnPlayerPrevious;
        public event RenderResourceHandleEventHandler OnPlayerNext;
        public event RenderResourceHandleUintEventHandler OnPlayerFrame;
        /// <summary>
        /// The field initialiser for _line_material, including its Shader.Find call, runs before
        /// this constructor body.
        /// </summary>
        public ContextScene(GameObject camera_rig_prefab) {

            // Makes the main camera render a depth texture that shaders can sample.
            Globals._camera.depthTextureMode = DepthTextureMode.Depth;

            _icon_cache = new IconCache();


            _post_render_texture_swap = Globals._camera.gameObject.AddComponent<PostRenderTextureSwap>();
            // Subscribes PerformSwap to the camera component's OnPostRenderEvent, so the swap
            // logic runs from that event rather than from a direct call.
            _post_render_texture_swap.OnPostRenderEvent += PerformSwap;

            _camera_rig_prefab = camera_rig_prefab;

            // Scene
            _scene_context_gameobject = new GameObject("Scene");
            _scene_context = _scene_context_gameobject.AddComponent<VRSwitcher>();
            // ContextScene does not raise VR state itself here; it forwards the VRSwitcher's
            // events through these two relay methods.
            _scene_context.EnableVREvent += RelayEnableEvent;
            _scene_context.DisableVREvent += RelayDisableEvent;

            _vr_render_dummy = new List<GameObject>(64);

            // Room
            _room_prefab = Resources.Load("Diva/Scene/Room/Room", typeof(GameObject)) as GameObject;
            _room = GameObject.Instantiate(_room_prefab);
            // Lowers the room by one unit. The layer is set on the room root only, because Unity's
            // layer property does not carry down to children.
            _room.transform.position = new Vector3(0, -1, 0);
            _room.layer = LayerMask.NameToLayer("Floor");
            _floor = _room.transform.Find("Floor").gameObject;
            // Turns off the floor's MeshCollider, so the floor mesh does not take part in
            // collisions.
            _floor.GetComponent<MeshCollider>().enabled = false;

            // initialize pools
            float block_size_in_mb = 2; // this is the volume data we're allowing ourselves to use (on the GPU)
            float power_of_two_increment = 1.048576f;
            // memory_scaler is 2 × 1.048576 = 2.097152, the divisor used to turn megabytes of
            // memory into a brick count.
            float memory_scaler = block_size_in_mb * power_of_two_increment;
            
            // SystemInfo reports memory in megabytes; the smaller of GPU and system memory is
            // divided by 2.097152 and capped at 4096. For example, 8192 MB gives 8192 / 2.097152 =
            // 3906.25, truncated to 3906 bricks, while 11264 MB gives about 5371 and is capped to
            // 4096.
            _size_of_brick_pool = (int)Mathf.Min(4096.0f, 
                                    (Mathf.Min(SystemInfo.graphicsMemorySize, SystemInfo.systemMemorySize) / memory_scaler));
            Debug.Log("Brick Pool of " + _size_of_brick_pool);

            // Publishes the computed pool size globally, so any code reading the maximum brick
            // count sees the same limit as the pools built below.
            Constants.MAXIMUM_NUMBER_OF_BRICKS = _size_of_brick_pool;  //larger pools will take a very long time to populate
            // The GameObject pool and the 3D texture pool are both sized to _size_of_brick_pool,
            // so every brick slot can have its own object and texture.
            _go_pool = new GameObjectPool(_size_of_brick_pool, "Volume Pool", "Volume");
            _32bit_texture_pool = new Texture3DPool(_size_of_brick_pool, (int) _brick_size, TextureFormat.RGBA32,
                                            FilterMode.Bilinear, TextureWrapMode.Clamp);
            // Transfer function textures are Constants.TRANSFER_FUNCTION_WIDTH × 1. Point
            // filtering returns the exact entry with no blending between neighbours, and clamping
            // holds edge values for coordinates outside 0 to 1.
            _transfer_function_texture_pool = new Texture2DPool(128, Constants.TRANSFER_FUNCTION_WIDTH, 1, TextureFormat.ARGB32,
                                            FilterMode.Point, TextureWrapMode.Clamp);

            // shaders
            _shaders = new Shader[3];
            // Slots 0, 1 and 2 hold the 2-, 3- and 4-channel ray marchers, so each slot index is
            // the channel count minus two.
            _shaders[0] = Shader.Find("Diva/Ray Marcher 2 Channel");
            _shaders[1] = Shader.Find("Diva/Ray Marcher 3 Channel");
            _shaders[2] = Shader.Find("Diva/Ray Marcher 4 Channel");
            _16_bit_2_channels_shader = Shader.Find("Diva/Ray Marcher 2 Channel 16 bit");

            // cube
            _cube = new Mesh();
            // Solid cube built from the shared Backend vertex, index and normal tables.
            _cube.vertices = Backend._cube_vertices;
            _cube.triangles = Backend._cube_indices;
            _cube.normals = Backend._cube_normals;

            // line cube
            _line_cube = new Mesh();
            _line_cube.vertices = Backend._cube_vertices;
            // Draws the same vertices with line topology in submesh 0, using a separate index
            // table.
            _line_cube.SetIndices(Backend._cube_line_indices, MeshTopology.Lines, 0);

            // render volumes
            _render_volumes = new List<RenderVolume<T>>(64);
            _volumes_to_swap = new List<RenderVolume<T>>();




            //Controllers

            _icon_cache = new IconCache();

            

            // Controller states are registered below. Each gets a display name, a state key and an
            // icon, plus shared enable, disable and grip handlers and tool-specific trigger,
            // trackpad or collision handlers.
            _controller_states = new Dictionary<ControllerState, ControllerCallback>();


            // Scaling Only
            ControllerCallback cc = new ControllerCallback("Scaler",
                            ControllerState.Scaler, IconCache.GetIcon("empty"));
            // The scaler state is built like the others but is never added to _controller_states.
            // It is handed straight to SetVRControllerScalerState, and it reacts only to
            // collisions and to the trigger while colliding.
            cc.OnTriggerDownAndCollision = ScalerTriggerDown;
            cc.OnTriggerUpAndCollision = ScalerTriggerUp;
            cc.OnCollisionEnter = ScalerControllerEnter;
            cc.OnCollisionExit = ScalerControllerExit;


            cc._has_controller_widget = false;
            // Only the default and scaler states start enabled; every tool state below starts with
            // _enabled false.
            cc._enabled = true;



            // default
            ControllerCallback default_controller = new ControllerCallback("Default",
                                        ControllerState.Default,
                                        IconCache.GetIcon("empty"));
            default_controller.OnStateEnable = EnableVRState;
            default_controller.OnStateDisable = DisableVRState;
            default_controller.OnGripped = ControllerGripped;



            default_controller._has_controller_widget = true;
            default_controller._enabled = true;
            // The default state has no trigger or trackpad handlers, only enable, disable and
            // grip.
            _controller_states.Add(ControllerState.Default, default_controller);


            // basic clipper   
            ControllerCallback basic_clipper_controller = new ControllerCallback("Clipper",
                                            ControllerState.BasicClipper,
                                            IconCache.GetIcon("scissor"));
            basic_clipper_controller.OnStateEnable = EnableVRState;
            basic_clipper_controller.OnStateDisable = DisableVRState;
            basic_clipper_controller.OnGripped = ControllerGripped;
            // The basic clipper, basic sampler and flashlight have no controller widget and act
            // through the trigger while colliding. The "++" tools and later states use a widget
            // and trackpad clicks.
            basic_clipper_controller.OnTriggerDownAndCollision = BasicClipperFreeze;

            basic_clipper_controller._has_controller_widget = false;
            basic_clipper_controller._enabled = false;
            _controller_states.Add(ControllerState.BasicClipper, basic_clipper_controller);


            // basic sampler
            ControllerCallback basic_sampler_controller = new ControllerCallback(
                                    "Sampler", ControllerState.BasicSampler,
                                    IconCache.GetIcon("sampling_planes"));
            basic_sampler_controller.OnStateEnable = EnableVRState;
            basic_sampler_controller.OnStateDisable = DisableVRState;
            basic_sampler_controller.OnGripped = ControllerGripped;
            basic_sampler_controller.OnTriggerDownAndCollision = BasicSamplerFreeze;
            // While the trigger is held during a collision, the basic sampler adjusts contrast and
            // the flashlight adjusts its radius; both freeze on trigger down.
            basic_sampler_controller.OnTriggerStayAndCollision = BasicSamplerAdjustContrast;

            basic_sampler_controller._has_controller_widget = false;
            basic_sampler_controller._enabled = false;
            _controller_states.Add(ControllerState.BasicSampler, basic_sampler_controller);


            // flashlight
            ControllerCallback flashlight_controller = new ControllerCallback(
                                    "Flashlight", ControllerState.Flashlight,
                                    IconCache.GetIcon("flashlight"));
            flashlight_controller.OnStateEnable = EnableVRState;
            flashlight_controller.OnStateDisable = DisableVRState;
            flashlight_controller.OnGripped = ControllerGripped;
            flashlight_controller.OnTriggerDownAndCollision = FlashlightFreeze;
            flashlight_controller.OnTriggerStayAndCollision = FlashlightAdjustRadius;

            flashlight_controller._has_controller_widget = false;
            flashlight_controller._enabled = false;
            _controller_states.Add(ControllerState.Flashlight, flashlight_controller);
            


            // clipper ++
            ControllerCallback clipper_controller = new ControllerCallback(
                                    "Clipper++", ControllerState.Clipper,
                                    IconCache.GetIcon("scissors"));
            clipper_controller.OnStateEnable = EnableVRState;
            clipper_controller.OnStateDisable = DisableVRState;
            clipper_controller.OnGripped = ControllerGripped;
            // Clipper++, Sampler++, Projections, Trajectory Selector and Player react to trackpad
            // clicks only, with no collision handlers. Ruler, Counter, Volumetry, Spline, Cropper,
            // Tagger and Selector also get collision enter and exit handlers.
            clipper_controller.OnTrackpadClickDown = ClipperTrackpadClickDown;

            clipper_controller._has_controller_widget = true;
            clipper_controller._enabled = false;
            _controller_states.Add(ControllerState.Clipper, clipper_controller);


            // Sampler ++
            ControllerCallback sampler_controller = new ControllerCallback(
                                    "Sampler++", ControllerState.Sampler,
                                    IconCache.GetIcon("sampling_planes"));
            sampler_controller.OnStateEnable = EnableVRState;
            sampler_controller.OnStateDisable = DisableVRState;
            sampler_controller.OnGripped = ControllerGripped;
            sampler_controller.OnTrackpadClickDown = SamplerTrackpadClickDown;

            sampler_controller._has_controller_widget = true;
            sampler_controller._enabled = false;
            _controller_states.Add(ControllerState.Sampler, sampler_controller);



            //Projections
            ControllerCallback projections_controller = new ControllerCallback("Projections",
                                            ControllerState.Projections,
                                            IconCache.GetIcon("projections"));
            projections_controller.OnStateEnable = EnableVRState;
            projections_controller.OnStateDisable = DisableVRState;
            projections_controller.OnGripped = ControllerGripped;
            projections_controller.OnTrackpadClickDown = ProjectionsTrackpadClickDown;

            projections_controller._has_controller_widget = true;
            projections_controller._enabled = false;
            _controller_states.Add(ControllerState.Projections, projections_controller);


            // ruler
            ControllerCallback ruler_controller = new ControllerCallback("Ruler",
                                            ControllerState.Ruler, IconCache.GetIcon("ruler"));
            ruler_controller.OnStateEnable = EnableVRState;
            ruler_controller.OnStateDisable = DisableVRState;
            ruler_controller.OnCollisionEnter = RulerControllerEnter;
            ruler_controller.OnCollisionExit = RulerControllerExit;
            ruler_controller.OnGripped = ControllerGripped;
            ruler_controller.OnTrackpadClickDown = RulerTrackpadClickDown;

            ruler_controller._has_controller_widget = true;
            ruler_controller._enabled = false;
            _controller_states.Add(ControllerState.Ruler, ruler_controller);

            // counter
            ControllerCallback counter_controller = new ControllerCallback("Counter",
                                        ControllerState.Counter, IconCache.GetIcon("counter"));
            counter_controller.OnStateEnable = EnableVRState;
            counter_controller.OnStateDisable = DisableVRState;
            counter_controller.OnCollisionEnter = CounterControllerEnter;
            counter_controller.OnCollisionExit = CounterControllerExit;
            counter_controller.OnGripped = ControllerGripped;
            counter_controller.OnTrackpadClickDown = CounterTrackpadClickDown;

            counter_controller._has_controller_widget = true;
            counter_controller._enabled = false;
            _controller_states.Add(ControllerState.Counter, counter_controller);

            // volumetry
            ControllerCallback volumetry_controller = new ControllerCallback("Volumetry",
                                            ControllerState.Volumetry, IconCache.GetIcon("ellipsoid"));
            volumetry_controller.OnStateEnable = EnableVRState;
            volumetry_controller.OnStateDisable = DisableVRState;
            volumetry_controller.OnCollisionEnter = VolumetryControllerEnter;
            volumetry_controller.OnCollisionExit = VolumetryControllerExit;
            volumetry_controller.OnGripped = ControllerGripped;
            volumetry_controller.OnTrackpadClickDown = VolumetryTrackpadClickDown;

            volumetry_controller._has_controller_widget = true;
            volumetry_controller._enabled = false;
            _controller_states.Add(ControllerState.Volumetry, volumetry_controller);


            // Trajectory Selector
            ControllerCallback trajectory_selector_controller = new ControllerCallback(
                                            "Trajectory Selector",
                                            ControllerState.TrajectorySelector,
                                            IconCache.GetIcon("volume-spheres"));
            trajectory_selector_controller.OnStateEnable = EnableVRState;
            trajectory_selector_controller.OnStateDisable = DisableVRState;
            trajectory_selector_controller.OnGripped = ControllerGripped;
            trajectory_selector_controller.OnTrackpadClickDown = TrajectorySelectorTrackpadClickDown;

            trajectory_selector_controller._has_controller_widget = true;
            trajectory_selector_controller._enabled = false;
            _controller_states.Add(ControllerState.TrajectorySelector, 
                                    trajectory_selector_controller);


            // spline
            ControllerCallback spline_controller = new ControllerCallback("Spline",
                                            ControllerState.Spline, IconCache.GetIcon("spline"));
            spline_controller.OnStateEnable = EnableVRState;
            spline_controller.OnStateDisable = DisableVRState;
            spline_controller.OnCollisionEnter = SplineControllerEnter;
            spline_controller.OnCollisionExit = SplineControllerExit;
            spline_controller.OnGripped = ControllerGripped;
            spline_controller.OnTrackpadClickDown = SplineTrackpadClickDown;

            spline_controller._has_controller_widget = true;
            spline_controller._enabled = false;
            _controller_states.Add(ControllerState.Spline, spline_controller);

            // player
            // this is based on:
            // https://docs.unity3d.com/Manual/class-VideoPlayer.html ,
            // https://unity3d.com/learn/tutorials/topics/graphics/playing-back-video?playlist=17141
            ControllerCallback player_controller = new ControllerCallback("Player",
                                    ControllerState.Player, IconCache.GetIcon("film"));
            player_controller.OnStateEnable = EnableVRState;
            player_controller.OnStateDisable = DisableVRState;
            player_controller.OnGripped = ControllerGripped;
            player_controller.OnTrackpadClickDown = PlayerTrackpadClickDown;


            player_controller._has_controller_widget = true;
            player_controller._enabled = false;
            _controller_states.Add(ControllerState.Player, player_controller);


            // convex hull
            ControllerCallback convex_hull_controller = new ControllerCallback("Cropper",
                                            ControllerState.Cropper, IconCache.GetIcon("crop"));
            convex_hull_controller.OnStateEnable = EnableVRState;
            convex_hull_controller.OnStateDisable = DisableVRState;

            convex_hull_controller.OnCollisionEnter = ConvexHullControllerEnter;
            convex_hull_controller.OnCollisionExit = ConvexHullControllerExit;

            convex_hull_controller.OnGripped = ControllerGripped;
            convex_hull_controller.OnTrackpadClickDown = ConvexHullTrackpadClickDown;


            convex_hull_controller._has_controller_widget = true;
            convex_hull_controller._enabled = false;
            _controller_states.Add(ControllerState.Cropper, convex_hull_controller);


            // ------------------------ TAGGING ------------------------ //
            ControllerCallback tagger_controller = new ControllerCallback("Tagger",
                                                ControllerState.Tagger, 
                                                IconCache.GetIcon("tagging"));
            tagger_controller.OnStateEnable = EnableVRState;
            tagger_controller.OnStateDisable = DisableVRState;
            tagger_controller.OnCollisionEnter = TaggerControllerEnter;
            tagger_controller.OnCollisionExit = TaggerControllerExit;
            tagger_controller.OnGripped = ControllerGripped;
            tagger_controller.OnTrackpadClickDown = TaggerTrackpadClickDown;
            // Tagger is the only state here that also handles trackpad release.
            tagger_controller.OnTrackpadClickUp = TaggerTrackpadClickUp;


            tagger_controller._has_controller_widget = true;
            tagger_controller._enabled = false;
            _controller_states.Add(ControllerState.Tagger, tagger_controller);


            // ------------------------ SELECTOR ------------------------ //
            ControllerCallback selector_controller = new ControllerCallback("Selector",
                                                            ControllerState.Selector, 
                                                            IconCache.GetIcon("selector"));
            selector_controller.OnStateEnable = EnableVRState;
            selector_controller.OnStateDisable = DisableVRState;
            selector_controller.OnCollisionEnter = SelectorControllerEnter;
            selector_controller.OnCollisionExit = SelectorControllerExit;
            selector_controller.OnGripped = ControllerGripped;
            selector_controller.OnTrackpadClickDown = SelectorTrackpadClickDown;


            selector_controller._has_controller_widget = true;
            selector_controller._enabled = false;
            _controller_states.Add(ControllerState.Selector, selector_controller);



            // set default controller state
            SetVRControllerDefaultState(default_controller);
            //Scaler
            SetVRControllerScalerState(cc);

            // --------------- SETUP VOLUME MENU BUTTONS -------------- //
            _volume_menu = new VolumeMenuWidget<T>();
            // The menu starts disabled; the buttons below are added to it while it is hidden.
            _volume_menu.Disable();

            // Group buttons pass a null state. Child buttons name their parent by its label and
            // bind a registered state, so the dictionary must already hold that key or the lookup
            // throws KeyNotFoundException.
            AddVolumeMenuButton("film", "Film", OnFilmButtonPressed, null);
            AddVolumeMenuChildButton("play", "Player", "Film", OnVRFunctionButtonPressed,
                        _controller_states[ControllerState.Player]);

            AddVolumeMenuButton("interact", "Interact", OnInteractButtonPressed, null);
            AddVolumeMenuChildButton("tagging", "Tagger", "Interact", OnVRFunctionButtonPressed,
                        _controller_states[ControllerState.Tagger]);

            AddVolumeMenuButton("measure", "Measure", OnMeasureButtonPressed, null);
            AddVolumeMenuChildButton("ruler", "Ruler", "Measure", OnVRFunctionButtonPressed,
                        _controller_states[ControllerState.Ruler]);
            AddVolumeMenuChildButton("counter", "Counter", "Measure", OnVRFunctionButtonPressed,
                        _controller_states[ControllerState.Counter]);
            AddVolumeMenuChildButton("volume-spheres", "Trajectory Selector", "Measure", OnVRFunctionButtonPressed,
                        _controller_states[ControllerState.TrajectorySelector]);

            // Clipper and Flashlight are added as top buttons bound to the basic (trigger-driven)
            // states through OnPassiveVRFunctionPressed. Many registered states get no button in
            // this constructor.
            AddVolumeMenuTopButton("scissor", "Clipper", OnPassiveVRFunctionPressed, 
                        _controller_states[ControllerState.BasicClipper]);
            AddVolumeMenuTopButton("flashlight", "Flashlight", OnPassiveVRFunctionPressed, 
                        _controller_states[ControllerState.Flashlight]);

            // --------------- indicator arrow-------------------------$

            _indicator_arrow = new Diva.Scene.IndicatorArrow.IndicatorArrow<T>();
            // The indicator arrow, like the menu, is created disabled.
            _indicator_arrow.Disable();

            // =================== Create Modules ==========================//
            _default_manager = new Default.DefaultManager<T>();
            _view_manager = new View.ViewManager<T>();
            _measure_manager = new Measure.MeasureManager<T>();
            _interact_manager = new Interact.InteractManager<T>();
            _film_manager = new Film.FilmManager<T>();
        }

        // TRANSFER FUNCTION
        /// <summary>
        /// <para> Sets the transfer function of this RenderVolume. It takes a color and attaches the 'position' 
        /// that you give it. For example, if you set a color at index 0, you're saying 
        /// map the value 0 to this color. The color is opaque black by default. 
        /// If you set a color at index n / 2, you're saying that you're mapping 
        /// any value that's halfway between the texture's minimum and maximum
        /// values to a color. n is determined by your shader. 
        /// In the simple shader, the n is 256.</para> 
        /// </summary>
        public int SetTransferFunction(RenderResourceHandle render_resource_handle, uint channel, Color[] transfer_function) {
            // Writes a one-dimensional transfer function into one channel's texture of a volume.
            // It follows the shared checks: handle type, volume slot, then channel range. A
            // _system_id past the end of _render_volumes makes the List indexer throw instead of
            // returning -1.
            if (render_resource_handle._type != RenderResourceType.Volume) {
                return -1;
            }

            RenderVolume<T> render_volume = _render_volumes[render_resource_handle._system_id];
            // A null slot is a volume that has been released while its id stays reserved, so the
            // setter returns -1.
            if(render_volume == null) {
                return -1;
            }

            // Valid channels run from 0 to _number_of_channels - 1; for a 3-channel volume,
            // channel 3 is rejected.
            if (channel > render_volume._number_of_channels - 1) {
                return -1;
            }

            Texture2D transfer_function_texture = render_volume._1d_transfer_function_texture[(int)channel];
            transfer_function_texture.SetPixels(transfer_function);
            // SetPixels changes only the CPU copy; Apply uploads it so the shaders see the new
            // colours.
            transfer_function_texture.Apply();
            return 0;
        }

        /// <summary>
        /// Same checks as SetTransferFunction but with no channel: the colours fill the volume's
        /// single 2D transfer function texture, and Apply uploads them.
        /// </summary>
        public int SetTransferFunction2F(RenderResourceHandle render_resource_handle, Color[] colors) {
            if (render_resource_handle._type != RenderResourceType.Volume) {
                return -1;
            }

            RenderVolume<T> render_volume = _render_volumes[render_resource_handle._system_id];
            if (render_volume == null) {
                return -1;
            }

            Texture2D _2d_transfer_function_texture = render_volume._2d_transfer_function_texture;
            _2d_transfer_function_texture.SetPixels(colors);
            _2d_transfer_function_texture.Apply();
            return 0;
        }

        /// <summary>
        /// Switches every brick's shader to the one-feature transfer function by disabling the
        /// TWO_FEATURE_TRANSFER_FUNCTION keyword. EnableTransferFunction2FKeyword is its mirror.
        /// </summary>
        public void EnableTransferFunctionKeyword(RenderResourceHandle render_resource_handle) {
            if(render_resource_handle._type != RenderResourceType.Volume) {
                return;
            }

            RenderVolume<T> render_volume = _render_volumes[render_resource_handle._system_id];
            if(render_volume == null) {
                return;
            }

            foreach( VolumeShaderUpdate updater in render_volume._updaters) {
                updater.DisableKeyword("TWO_FEATURE_TRANSFER_FUNCTION");
            }
        }

        /// <summary>
        /// Turns TWO_FEATURE_TRANSFER_FUNCTION on for every updater, so the shaders read the 2D
        /// texture written by SetTransferFunction2F.
        /// </summary>
        public void EnableTransferFunction2FKeyword(RenderResourceHandle render_resource_handle) {
            if (render_resource_handle._type != RenderResourceType.Volume) {
                return;
            }

            RenderVolume<T> render_volume = _render_volumes[render_resource_handle._system_id];
            if (render_volume == null) {
                return;
            }

            foreach (VolumeShaderUpdate updater in render_volume._updaters) {
                updater.EnableKeyword("TWO_FEATURE_TRANSFER_FUNCTION");
            }
        }

        // GI
        public int SetVolumeAmbient(RenderResourceHandle render_resource_handle, float ambient) {
            if (render_resource_handle._type != RenderResourceType.Volume) {
                return -1;
            }

            RenderVolume<T> render_volume = _render_volumes[render_resource_handle._system_id];
            if(render_volume == null) {
                return -1;
            }

            // Unlike the opacity setter, this loop visits only the first _number_of_bricks
            // updaters rather than the whole _updaters array.
            uint number_of_bricks = render_volume._number_of_bricks;
            for(uint i = 0; i < number_of_bricks; i++) {
                render_volume._updaters[i].SetAmbientCoefficient(ambient);
            }

            return 0;
        }

        /// <summary>
        /// Sets the diffuse coefficient on each of the first _number_of_bricks updaters and
        /// switches the DIFFUSIVE_LIGHTING shader variant to match.
        /// </summary>
        public int SetVolumeDiffuse(RenderResourceHandle rrh, float diffuse) {
            if (rrh._type != RenderResourceType.Volume) {
                return -1;
            }

            RenderVolume<T> render_volume = _render_volumes[rrh._system_id];
            if (render_volume == null) {
                return -1;
            }


            uint number_of_bricks = render_volume._number_of_bricks;
            for (uint i = 0; i < number_of_bricks; i++) {
                render_volume._updaters[i].SetDiffusiveCoefficient(diffuse);
                // Exactly 0 (or -0) turns the diffuse variant off; any other value, negatives
                // included, turns it on. For example, 0.001 enables it.
                if(diffuse == 0) {
                    render_volume._updaters[i].DisableKeyword("DIFFUSIVE_LIGHTING");
                } else {
                    render_volume._updaters[i].EnableKeyword("DIFFUSIVE_LIGHTING");
                }
            }

            return 0;
        }

        // STEPS
        public int SetVolumeMaxNumberOfSteps(RenderResourceHandle render_resource_handle, uint steps) {
            if (render_resource_handle._type != RenderResourceType.Volume) {
                return -1;
            }

            RenderVolume<T> render_volume = _render_volumes[render_resource_handle._system_id];
            if (render_volume == null) {
                return -1;
            }

            // Applies the same maximum ray-march step count to each of the first _number_of_bricks
            // updaters.
            uint number_of_bricks = render_volume._number_of_bricks;
            for (uint i = 0; i < number_of_bricks; i++) {
                render_volume._updaters[i].SetStepCount(steps);
            }

            return 0;
        }

        // BRICKS
        public int SetNumberOfBricks(RenderResourceHandle render_resource_handle, uint bricks) {
            if (render_resource_handle._type != RenderResourceType.Volume) {
                return -1;
            }

            RenderVolume<T> render_volume = _render_volumes[render_resource_handle._system_id];
            if (render_volume == null) {
                return -1;
            }

            // Changes no shader state. It stores the budget on the BrickBudgeter component of the
            // volume's parent GameObject, which is expected to be present.
            BrickBudgeter brick_budgeter = render_volume._parent.GetComponent<BrickBudgeter>();
            brick_budgeter._brick_budget = bricks;
            return 0;
        }

        // OPACITY
        public int SetVolumeChannelOpacity(RenderResourceHandle rrh, uint channel, float opacity) {

            if (rrh._type != RenderResourceType.Volume) {
                return -1;
            }

            RenderVolume<T> render_volume = _render_volumes[rrh._system_id];
            if (render_volume == null) { return -1; }


            // Same channel range rule as SetTransferFunction; the work is then handed to the
            // private overload.
            if (channel > render_volume._number_of_channels - 1) {
                return -1;
            }

            SetVolumeChannelOpacity(channel, render_volume._updaters, opacity);

            return 0;
        }

        /// <summary>
        /// Sets opacity on every updater in the array, shifting the channel index up by one: caller
        /// channel 0 becomes shader channel 1, and channel 2 becomes 3.
        /// </summary>
        private void SetVolumeChannelOpacity(uint channel, VolumeShaderUpdate[] updaters, float opacity) {
            for (int i = 0; i < updaters.Length; i++) {
                updaters[i].SetChannelOpacity(channel + 1, opacity);
            }
        }

        /// <summary>
        /// Release, Hover and Select share the handle checks and only switch the selection box
        /// display of the volume's Draggable component.
        /// </summary>
        public int ReleaseVolumeBox(RenderResourceHandle volume)
        {
            if (volume._type != RenderResourceType.Volume)
            {
                return -1;
            }

            RenderVolume<T> render_volume = _render_volumes[volume._system_id];
            if (render_volume == null)
            {
                return -1;

            }

            render_volume._parent.GetComponent<Draggable>().SetBoxUnselected();
            return 0;
        }
        public int HoverVolumeBox(RenderResourceHandle volume)
        {
            if (volume._type != RenderResourceType.Volume)
            {
                return -1;
            }

            RenderVolume<T> render_volume = _render_volumes[volume._system_id];
            if (render_volume == null)
            {
                return -1;

            }

            render_volume._parent.GetComponent<Draggable>().SetBoxHover();
            return 0;
        }
        public int SelectVolumeBox(RenderResourceHandle volume)
        {
            if (volume._type != RenderResourceType.Volume)
            {
                return -1;
            }

            RenderVolume<T> render_volume = _render_volumes[volume._system_id];
            if (render_volume == null)
            {
                return -1;

            }

            render_volume._parent.GetComponent<Draggable>().SetBoxSelected();
            return 0;
        }
        // MOUSE BALL ROTATION
        public int ActivateMouseBallRotation(RenderResourceHandle volume) {
            if(volume._type != RenderResourceType.Volume) {
                return -1;
            }

            // Leaves at most one volume with mouse-ball rotation on. The chosen volume is enabled,
            // and every other live volume has its position reset (with false) and rotation
            // disabled. Null slots are skipped.
            for(int i = 0; i < _render_volumes.Count; ++i) {

                RenderVolume<T> render_volume = _render_volumes[i];
                if(render_volume == null) {
                    continue;
                }

                // Matching is by list index, so this relies on _system_id being the volume's
                // position in _render_volumes.
                if(i == volume._system_id) {
                    render_volume._parent.GetComponent<MouseballRotation>().enabled = true;
                } else {
                    // The reset runs before disabling, so other volumes are restored while their
                    // component is still active.
                    render_volume._parent.GetComponent<MouseballRotation>().ResetPosition(false);
                    render_volume._parent.GetComponent<MouseballRotation>().enabled = false;
                }
            }

            return 0;
        }

        /// <summary>
        /// The handle is only type-checked: rotation is turned off on every live volume, not just
        /// the one named.
        /// </summary>
        public int DeactivateMouseBallRotation(RenderResourceHandle volume) {
            if (volume._type != RenderResourceType.Volume) {
                return -1;
            }

            for (int i = 0; i < _render_volumes.Count; ++i) {

                RenderVolume<T> render_volume = _render_volumes[i];
                if (render_volume == null) {
                    continue;
                }

                render_volume._parent.GetComponent<MouseballRotation>().enabled = false;
            }

            return 0;
        }

        /// <summary>
        /// Destroys the object at system_id and frees its slot. Returns -1 if the slot is already
        /// null, so a second call for the same id does nothing.
        /// </summary>
        private int DestroyGameObject(int system_id, ref List<GameObject> objects) {
            GameObject gameObject = objects[system_id];

            if (gameObject == null) {
                return -1;
            }

            // The slot is set to null instead of removed, so the indices, and thus the system ids,
            // of later entries do not shift; DestroyImmediate then destroys the object at once.
            objects[system_id] = null;
            MonoBehaviour.DestroyImmediate(gameObject);
            return 0;
        }
    }
}
