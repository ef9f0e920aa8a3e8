/*
 * Builds the Unity objects that render a volume. A parent object gets a render-resource handle, a
 * box collider and a drag-damped rigidbody. Each brick gets the shared cube mesh, a
 * VolumeShaderUpdate component and a new material set up for its channel count, and is then
 * attached under a given parent. The class also builds a two-sided unit quad for sampling planes,
 * adds mesh components to an object and flattens a Color32 array into bytes. The methods share no
 * state; each reports through return codes, ref or out parameters.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Diva.Scene;
using Diva.Volume;

namespace Diva.Utilities
{
    public static class Volume {
        /// @brief Initializes a Game Object given rigid body parameters
        /// @param [in] go Game Object to be initializated as a Volume
        /// @param [in] render_resource_handle Handle id for the volume system
        /// @param [in] volume Reference to the object
        /// @param [in] rigid_body_center unity transform position of the rigid body center
        /// @param [in] scale size of the box collider
        /// @returns 0 on success
        public static int InitializeVolumeParent<T>(GameObject go, 
                                                    RenderResourceHandle render_resource_handle,
                                                    T volume,
                                                    float[] rigid_body_center,
                                                    float[] scale) where T : Diva.Volume.Volume {
            // Registers the volume on the object as RenderResourceType.Volume, using only the
            // handle's _system_id.
            go.AddDivaRenderResourceHandle<T>(RenderResourceType.Volume, 
                                                render_resource_handle._system_id,
                                                volume);

            // Center and size are read from the first three entries of rigid_body_center and
            // scale, so both arrays need at least three elements.
            BoxCollider collider= go.AddComponent<BoxCollider>();
            collider.center = new Vector3(rigid_body_center[0], rigid_body_center[1], rigid_body_center[2]);
            collider.size = new Vector3(scale[0], scale[1], scale[2]);
            // A non-kinematic body without gravity responds to forces and collisions but does not
            // fall. Drag values of 5 make it slow down quickly after being pushed or turned.
            var rigidbody = go.AddComponent<Rigidbody>();
            rigidbody.isKinematic = false;
            rigidbody.useGravity = false;
            rigidbody.drag = 5; // Less sensitive to change in velocity
            rigidbody.angularDrag = 5; // Less sensitive to change in angular velocity
            return 0;
        }

        /// @brief Initializes the volume objects
        public static int InitializeVolumeBrick(GameObject brick, 
                                                GameObject parent, 
                                                Mesh cube,
                                                Shader shader, 
                                                float[] position, 
                                                float overlap,
                                                uint channels,
                                                Texture3D texture_3d,
                                                Texture2D[] tf_textures,
                                                Texture2D multidimensional_tf_texture,
                                                bool single_channel,
                                                Export.VisualizationParameters visualization_parameters,
                                                out Material material)
        {
            // Assigning sharedMesh lets every brick use the same cube mesh instead of a per-brick
            // copy.
            var meshFilter = brick.AddComponent(typeof(MeshFilter)) as MeshFilter;
            meshFilter.sharedMesh = cube;

            var volume_update = brick.AddComponent<Scene.Volume.VolumeShaderUpdate>();

            // Each brick gets its own material, which is also handed back through the out
            // parameter, so per-brick settings stay separate even when bricks use the same shader.
            Material brickMaterial = new Material(shader);

            // Brick resides from (-0.5, -0.5, -0.5) to (0.5, 0.5, 0.5)
            float value = 0.5f;

            brickMaterial.SetVector(Constants.SHADER_ID_BOX_MIN, new Vector3(-value, -value, -value));
            brickMaterial.SetVector(Constants.SHADER_ID_BOX_MAX, new Vector3(value, value, value));

            // We don't need to sample voxels outside of the brick.
            float texture_clip = (2.0f * texture_3d.width - overlap) / (2.0f * texture_3d.width);
            // The clip value is the share of the texture width left after removing half the
            // overlap: (2w - overlap) / 2w. For example, a 64-wide texture with overlap 2 gives
            // 126 / 128 = 0.984375. Only texture_3d.width enters the formula.
            brickMaterial.SetFloat("_ClipPercentage", texture_clip);

            brickMaterial.SetFloat("_AmbientCoefficient", visualization_parameters._ambient);
            brickMaterial.SetFloat("_DiffusiveCoefficient", visualization_parameters._diffuse);

            // All four channel opacities start at 0, so channels that the switch below does not
            // enable stay hidden.
            brickMaterial.SetFloat(Constants.SHADER_ID_CHANNEL_1_OPACITY, 0.0f);
            brickMaterial.SetFloat(Constants.SHADER_ID_CHANNEL_2_OPACITY, 0.0f);
            brickMaterial.SetFloat(Constants.SHADER_ID_CHANNEL_3_OPACITY, 0.0f);
            brickMaterial.SetFloat(Constants.SHADER_ID_CHANNEL_4_OPACITY, 0.0f);

            var meshRenderer = brick.AddComponent<MeshRenderer>();
            meshRenderer.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
            meshRenderer.receiveShadows = false;

            brickMaterial.SetTexture(Constants.SHADER_ID_VOLUME_TEX, texture_3d);
            // Channel counts other than 2, 3 and 4 leave every opacity at 0 and bind no transfer
            // textures; a count of 1 also logs a message. tf_textures must hold at least as many
            // textures as there are channels.
            switch (channels) {
                case 1:
                    Debug.Log("Does not accept single channels");
                    break;
                // With two channels, channel 2 is shown only when single_channel is false. This is
                // the only case that also binds the two-dimensional transfer texture. Opacities go
                // both to the material and to VolumeShaderUpdate, so the two agree.
                case 2:
                    brickMaterial.SetFloat(Constants.SHADER_ID_CHANNEL_1_OPACITY, 1.0f);
                    brickMaterial.SetFloat(Constants.SHADER_ID_CHANNEL_2_OPACITY, single_channel ? 0.0f : 1.0f);
                    volume_update.SetChannelOpacity(channel_id: 1, 1.0f);
                    volume_update.SetChannelOpacity(channel_id: 2, single_channel ? 0.0f : 1.0f);

                    brickMaterial.SetTexture(Constants.SHADER_ID_TRANSFER_TEX_1, tf_textures[0]);
                    brickMaterial.SetTexture(Constants.SHADER_ID_TRANSFER_TEX_2, tf_textures[1]);
                    brickMaterial.SetTexture(Constants.SHADER_ID_TRANSFER_FUNCTION_2F, multidimensional_tf_texture);
                    break;
                case 3:
                    brickMaterial.SetFloat(Constants.SHADER_ID_CHANNEL_1_OPACITY, 1.0f);
                    brickMaterial.SetFloat(Constants.SHADER_ID_CHANNEL_2_OPACITY, 1.0f);
                    brickMaterial.SetFloat(Constants.SHADER_ID_CHANNEL_3_OPACITY, 1.0f);
                    volume_update.SetChannelOpacity(channel_id: 1, 1.0f);
                    volume_update.SetChannelOpacity(channel_id: 2, 1.0f);
                    volume_update.SetChannelOpacity(channel_id: 3, 1.0f);

                    brickMaterial.SetTexture(Constants.SHADER_ID_TRANSFER_TEX_1, tf_textures[0]);
                    brickMaterial.SetTexture(Constants.SHADER_ID_TRANSFER_TEX_2, tf_textures[1]);
                    brickMaterial.SetTexture(Constants.SHADER_ID_TRANSFER_TEX_3, tf_textures[2]);
                    break;
                case 4:
                    brickMaterial.SetFloat(Constants.SHADER_ID_CHANNEL_1_OPACITY, 1.0f);
                    brickMaterial.SetFloat(Constants.SHADER_ID_CHANNEL_2_OPACITY, 1.0f);
                    brickMaterial.SetFloat(Constants.SHADER_ID_CHANNEL_3_OPACITY, 1.0f);
                    brickMaterial.SetFloat(Constants.SHADER_ID_CHANNEL_4_OPACITY, 1.0f);
                    volume_update.SetChannelOpacity(channel_id: 1, 1.0f);
                    volume_update.SetChannelOpacity(channel_id: 2, 1.0f);
                    volume_update.SetChannelOpacity(channel_id: 3, 1.0f);
                    volume_update.SetChannelOpacity(channel_id: 4, 1.0f);

                    brickMaterial.SetTexture(Constants.SHADER_ID_TRANSFER_TEX_1, tf_textures[0]);
                    brickMaterial.SetTexture(Constants.SHADER_ID_TRANSFER_TEX_2, tf_textures[1]);
                    brickMaterial.SetTexture(Constants.SHADER_ID_TRANSFER_TEX_3, tf_textures[2]);
                    brickMaterial.SetTexture(Constants.SHADER_ID_TRANSFER_TEX_4, tf_textures[3]);
                    break;
            }
            meshRenderer.material = brickMaterial;

            // Position and scale are written before the brick is attached. Assigning
            // transform.parent keeps the current world placement, so the brick stays where these
            // writes put it rather than being placed again relative to the new parent.
            brick.transform.localPosition = new Vector3(position[0], position[1], position[2]);
            brick.transform.localScale = Vector3.one;
            brick.transform.parent = parent.transform;
            material = brickMaterial;

            return 0;
        }

        /// <summary>
        /// Only checks the brick counts, returning -1 if either is below 1. On success it appends
        /// one unit quad in the z = 0 plane, with UVs matching its corners, and returns 0. The back
        /// triangles list the same corners in reverse order, so the quad stays visible from either
        /// side when back faces are culled. Indices are the absolute values 0 to 3, so they refer
        /// to the new vertices only when vertices is empty on entry.
        /// </summary>
        public static int GenerateSamplingPlanes(float bricks_x,
                                                float bricks_y,
                                                ref System.Collections.Generic.List<Vector3> vertices,
                                                ref System.Collections.Generic.List<int> indices,
                                                ref System.Collections.Generic.List<Vector2> uvs)
        {
            if (bricks_x < 1 || bricks_y < 1) {
                return -1;
            }

            // Generates a unit quad
            vertices.Add(new Vector3(0.0f, 0.0f, 0.0f));
            vertices.Add(new Vector3(1.0f, 0.0f, 0.0f));
            vertices.Add(new Vector3(1.0f, 1.0f, 0.0f));
            vertices.Add(new Vector3(0.0f, 1.0f, 0.0f));

            uvs.Add(new Vector2(0.0f, 0.0f));
            uvs.Add(new Vector2(1.0f, 0.0f));
            uvs.Add(new Vector2(1.0f, 1.0f));
            uvs.Add(new Vector2(0.0f, 1.0f));

            //// Front
            indices.Add(3);
            indices.Add(2);
            indices.Add(0);
            indices.Add(2);
            indices.Add(1);
            indices.Add(0);

            //// Back
            indices.Add(0);
            indices.Add(2);
            indices.Add(3);
            indices.Add(0);
            indices.Add(1);
            indices.Add(2);

            return 0;
        }

        /// @brief Generates the render mesh given an initial mesh vector
        /// @param[in] game_object GameObject that create the mesh
        /// @param[out] mesh_filter holds the reference to the mesh
        /// @param[out] mesh_renderer holds the mesh renderer reference
        public static void InitializeRenderGameObject(GameObject game_object, 
                                                 ref MeshFilter mesh_filter, 
                                                 ref MeshRenderer mesh_renderer) {
            // Creates both components and hands them back through the ref parameters, replacing
            // whatever those parameters held.
            mesh_filter = game_object.AddComponent<MeshFilter>();
            mesh_renderer = game_object.AddComponent<MeshRenderer>();
        }

        /// @brief Converts colors to byteArray
        /// @details http://answers.unity3d.com/questions/215553/how-can-i-convert-an-array-to-a-byte.html
        public static byte[] Color32ArrayToByteArray(Color32[] colors) {
            // Null or empty input yields null rather than an empty array.
            if (colors == null || colors.Length == 0) {
                return null;
            }

            // Marshal.SizeOf gives the unmanaged size of Color32, four one-byte channels. So 3
            // colors become 12 bytes, ordered r, g, b, a for each color.
            int lengthOfColor32 = Marshal.SizeOf(typeof(Color32));
            int length = lengthOfColor32 * colors.Length;
            byte[] bytes = new byte[length];

            GCHandle handle = default(GCHandle);
            try {
                // Pinning stops the garbage collector from moving the array while Marshal.Copy
                // reads from its address. The finally block releases the pin even if the copy
                // throws, and the default check skips Free when Alloc itself failed.
                handle = GCHandle.Alloc(colors, GCHandleType.Pinned);
                IntPtr ptr = handle.AddrOfPinnedObject();
                Marshal.Copy(ptr, bytes, 0, length);
            }
            finally {
                if (handle != default(GCHandle)) {
                    handle.Free();
                }
            }

            return bytes;
        }
    }
}
