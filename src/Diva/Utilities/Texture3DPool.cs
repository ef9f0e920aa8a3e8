using System;
using UnityEngine;

namespace Diva.Utilities
{
    /// @brief Pool that manages the creation of Texture3D
    public class Texture3DPool : Pool<Texture3D, VolumeTextureReference> {
        /// @brief Create a new Pool for _pool reference types
        ///@param[in] initial_size Initial size of the pool
        ///@param[in] texture_size Size of the each Texture3D width = height = depth
        ///@param[in] format Format of the texture (grayscale, RGBA, etc.)
        ///@param[in] filter_mode Filtering mode used by the textures
        ///@param[in] wrap_mode Wrap mode used by the textures
        public Texture3DPool(int initial_size, 
                            int texture_size, 
                            TextureFormat format,
                            FilterMode filter_mode,
                            TextureWrapMode wrap_mode) : base(initial_size) {
            // Each texture is a cube with texture_size on every side and no mip chain. With
            // texture_size 128 and a one-byte format such as Alpha8, each texture takes 128^3 =
            // 2,097,152 bytes.
            for (int i = 0; i < capacity; ++i) {
                Texture3D texture = new Texture3D(texture_size, texture_size, texture_size, format, false);
                texture.filterMode = filter_mode;
                texture.wrapMode = wrap_mode;
                _pool[i] = texture;
            }

            _texture_size = texture_size;
            _format = format;
            _filter_mode = filter_mode;
            _wrap_mode = wrap_mode;
        }

        /// @brief Return the Texture3D associated with the given index
        public Texture3D GetTexture3D(uint index) {
            // An index at or beyond capacity gives null rather than throwing.
            if (index >= capacity) {
                return null;
            }
            return _pool[index];
        }

        /// @brief Dispose the textures. This pool should not be used after this function is called
        public void Dispose() {
            for (int i = 0; i < capacity; ++i) {
                var curTexture = _pool[i];
                _pool[i] = null;
                // The slot is nulled first. DestroyImmediate releases the texture now, not at the
                // end of the frame.
                UnityEngine.Object.DestroyImmediate(curTexture);
            }
        }

        /// @copydoc Pool::Grow()
        public override PoolStatus Grow() {
            // New textures go only into the slots added by the base Grow, using the settings
            // stored by the constructor. Existing textures stay in place.
            uint lastIndex = capacity; // last index before growing
            if (base.Grow() == PoolStatus.SUCCESS) { // Doubles pool capacity and sets the _grow_size 
                for (uint i = lastIndex; i < capacity; ++i) {
                    Texture3D texture = new Texture3D(_texture_size, _texture_size, _texture_size, _format, false);
                    texture.filterMode = _filter_mode;
                    texture.wrapMode = _wrap_mode;
                    this._pool[i] = texture;
                }
                return PoolStatus.SUCCESS;
            }
            return PoolStatus.GROWING_FAILED;
        }

        private int _texture_size; 
        private TextureFormat _format;
        private FilterMode _filter_mode;
        private TextureWrapMode _wrap_mode;
    }
}
