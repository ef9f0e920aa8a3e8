/*
 * Shader property ids, colours and sizes used across the scene and the interface. Every id comes
 * from Shader.PropertyToID in a static initializer, so each name is looked up once, when the class
 * is first used, and callers set material and shader properties through ints. The readonly fields
 * are fixed at that point. The consts are copied into the code that reads them.
 * MAXIMUM_NUMBER_OF_BRICKS alone can change at run time. KERNEL_OFFSET matches the radius that
 * ComputeFeature passes for a 19-wide cube: 19 / 2 is 9 in integer division.
 */
using UnityEngine;

namespace Diva
{
    /// <summary>
    /// Shader property ids, colours and sizes shared by the scene and the interface.
    /// </summary>
    public static class Constants
    {
        // Shader properties
        public static readonly int SHADER_ID_MAIN_TEX = Shader.PropertyToID("_MainTex");
        /// <summary>
        /// Shader.PropertyToID gives the same int for the same name for the whole run, so an id
        /// cached here stays valid for every material.
        /// </summary>
        public static readonly int SHADER_ID_COLOR = Shader.PropertyToID("_Color");
        public static readonly int SHADER_ID_EMISSION_COLOR = Shader.PropertyToID("_EmissionColor");
        public static readonly int SHADER_ID_OUTLINE_COLOR = Shader.PropertyToID("_OutlineColor");
        public static readonly int SHADER_ID_VOLUME_TEX = Shader.PropertyToID("_VolumeTex");
        /// <summary>
        /// There are four separate transfer texture ids, numbered from 1 as in the shader names.
        /// Setting one on a material leaves the other three as they were.
        /// </summary>
        public static readonly int SHADER_ID_TRANSFER_TEX_1 = Shader.PropertyToID("_TransferTex1");
        public static readonly int SHADER_ID_TRANSFER_TEX_2 = Shader.PropertyToID("_TransferTex2");
        public static readonly int SHADER_ID_TRANSFER_TEX_3 = Shader.PropertyToID("_TransferTex3");
        public static readonly int SHADER_ID_TRANSFER_TEX_4 = Shader.PropertyToID("_TransferTex4");
        public static readonly int SHADER_ID_TRANSFER_FUNCTION_2F = Shader.PropertyToID("_TransferFunction2F");
        /// <summary>
        /// The four channel opacities are numbered from 1, like the transfer textures, with one id
        /// per number.
        /// </summary>
        public static readonly int SHADER_ID_CHANNEL_1_OPACITY = Shader.PropertyToID("_Channel1Opacity");
        public static readonly int SHADER_ID_CHANNEL_2_OPACITY = Shader.PropertyToID("_Channel2Opacity");
        public static readonly int SHADER_ID_CHANNEL_3_OPACITY = Shader.PropertyToID("_Channel3Opacity");
        public static readonly int SHADER_ID_CHANNEL_4_OPACITY = Shader.PropertyToID("_Channel4Opacity");
        public static readonly int SHADER_ID_BOX_MIN = Shader.PropertyToID("_BoxMin");
        public static readonly int SHADER_ID_BOX_MAX = Shader.PropertyToID("_BoxMax");
        public static readonly int SHADER_ID_LOCAL_POSITION = Shader.PropertyToID("_LocalPosition");
        public static readonly int SHADER_ID_LOCAL_SCALE = Shader.PropertyToID("_LocalScale");
        public static readonly int SHADER_ID_STEP_COUNT = Shader.PropertyToID("_StepCount");
        public static readonly int SHADER_ID_AMBIENT_COEFFICIENT = Shader.PropertyToID("_AmbientCoefficient");
        // Utilities.Volume sets the same property by its name "_DiffusiveCoefficient".
        public static readonly int SHADER_ID_DIFFUSION_COEFFICIENT = Shader.PropertyToID("_DiffusiveCoefficient");
        public static readonly int SHADER_ID_CUBE_GROUP_WORLD_TO_LOCAL = Shader.PropertyToID("_CubeGroupWorldToLocal");
        public static readonly int SHADER_ID_CUBE_GROUP_LOCAL_TO_WORLD = Shader.PropertyToID("_CubeGroupLocalToWorld");
        public static readonly int SHADER_ID_CAMERA_WORLD_TO_LOCAL = Shader.PropertyToID("_CameraWorldToLocal");
        public static readonly int SHADER_ID_VIEW_MATRIX_INVERSE = Shader.PropertyToID("_ViewMatrixInverse");
        public static readonly int SHADER_ID_CONTROLLER_WORLD_TO_LOCAL = Shader.PropertyToID("_ControllerWorldToLocal");
        /// <summary>
        /// There are three numbered controller matrices besides the unnumbered one above. Each is
        /// its own shader property.
        /// </summary>
        public static readonly int SHADER_ID_CONTROLLER_WORLD_TO_LOCAL_0 = Shader.PropertyToID("_ControllerWorldToLocal0");
        public static readonly int SHADER_ID_CONTROLLER_WORLD_TO_LOCAL_1 = Shader.PropertyToID("_ControllerWorldToLocal1");
        public static readonly int SHADER_ID_CONTROLLER_WORLD_TO_LOCAL_2 = Shader.PropertyToID("_ControllerWorldToLocal2");
        /// <summary>
        /// There are six ids, one per signed axis direction, ordered x, y, z, with positive before
        /// negative.
        /// </summary>
        public static readonly int SHADER_ID_DESKTOP_WORLD_TO_LOCAL_X_POSITIVE = Shader.PropertyToID("_DesktopWorldToLocalXPositive");
        public static readonly int SHADER_ID_DESKTOP_WORLD_TO_LOCAL_X_NEGATIVE = Shader.PropertyToID("_DesktopWorldToLocalXNegative");
        public static readonly int SHADER_ID_DESKTOP_WORLD_TO_LOCAL_Y_POSITIVE = Shader.PropertyToID("_DesktopWorldToLocalYPositive");
        public static readonly int SHADER_ID_DESKTOP_WORLD_TO_LOCAL_Y_NEGATIVE = Shader.PropertyToID("_DesktopWorldToLocalYNegative");
        public static readonly int SHADER_ID_DESKTOP_WORLD_TO_LOCAL_Z_POSITIVE = Shader.PropertyToID("_DesktopWorldToLocalZPositive");
        public static readonly int SHADER_ID_DESKTOP_WORLD_TO_LOCAL_Z_NEGATIVE = Shader.PropertyToID("_DesktopWorldToLocalZNegative");

        // Colours
        public static readonly Color DIVA_WHITE = Color.white;
        /// <summary>
        /// Colour components run from 0 to 1, so a grey of 0.5 is about 128 of 255 on an 8-bit
        /// display.
        /// </summary>
        public static readonly Color DIVA_GREY = new Color(0.5f, 0.5f, 0.5f, 1.0f);
        /// <summary>
        /// Green at 0.6 is 153 of 255, with no red and full blue.
        /// </summary>
        public static readonly Color DIVA_BLUE = new Color(0.0f, 0.6f, 1.0f, 1.0f);
        /// <summary>
        /// Green at 0.55 is about 140 of 255, between full red and no blue.
        /// </summary>
        public static readonly Color DIVA_ORANGE = new Color(1.0f, 0.55f, 0.0f, 1.0f);
        /// <summary>
        /// Like the other colours here, alpha is 1, which is fully opaque.
        /// </summary>
        public static readonly Color AVATAR_VIOLET = new Color(0.55f, 0.25f, 1.0f, 1.0f);
        /// <summary>
        /// One colour per annotation label; tools cycle through them in this order.
        /// </summary>
        public static readonly Color[] LABEL_COLORS = { Color.red, Color.green, new Color(0.0f, 0.4f, 1.0f, 1.0f), Color.yellow };

        // Sizes
        /// <summary>
        /// Transfer functions span iso values 0 to 256, sampled into a 256-entry table; the
        /// two-feature table is 256 by 256.
        /// </summary>
        public const int TRANSFER_FUNCTION_WIDTH = 256;
        /// <summary>
        /// The height equals the width, so the two-feature table holds 256 * 256 = 65536 entries.
        /// </summary>
        public const int TRANSFER_FUNCTION_HEIGHT = 256;
        /// <summary>
        /// Halo around a brick for the 3D filters: half the widest kernel (19).
        /// </summary>
        public const int KERNEL_OFFSET = 9;
        /// <summary>
        /// MIN_STEPS and MAX_STEPS only bound a step count and clamp nothing themselves. A count of
        /// 600 clamped to them becomes 512, and a count of 4 becomes 10.
        /// </summary>
        public const int MIN_STEPS = 10;
        public const int MAX_STEPS = 512;
        /// <summary>
        /// Set by the scene to the size of its brick pool.
        /// </summary>
        public static int MAXIMUM_NUMBER_OF_BRICKS = 1024;
        /// <summary>
        /// Because this is a const, its value is compiled into the code that reads it, so changing
        /// it means rebuilding that code.
        /// </summary>
        public const float VOLUME_DISTANCE_FROM_CAMERA = 1.0f;
        /// <summary>
        /// Moves a clipping plane far from every volume, so that nothing is clipped.
        /// </summary>
        public static readonly Matrix4x4 FAR_AWAY_MATRIX = Matrix4x4.Translate(new Vector3(0.0f, 0.0f, 999.0f));
    }
}
