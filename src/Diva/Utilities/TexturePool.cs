using System;
using UnityEngine;

namespace Diva.Utilities
{
    /// <summary>
    /// Pool of Texture2D objects that all share one size, format, filter mode and wrap mode. The
    /// settings are kept in fields so that Grow can create textures that match the first ones.
    /// </summary>
    public class Texture2DPool
        : Pool<Texture2D, VolumeTextureReference> {
        ///@brief Construct a new Texture2D Pool
        ///@param[in] initial_size The initial size of the pool
        ///@param[in] width Width of the texture
        ///@param[in] height Height of the texture
        ///@param[in] format Format of the texture
        ///@param[in] filter_mode Filtering mode used to access the pixels
        ///@param[in] wrap_mode Wrap mode used for the texture
        public Texture2DPool(int initial_size, int width, int height, TextureFormat format, FilterMode filter_mode, TextureWrapMode wrap_mode) : base(initial_size) {
            // Textures are created without a mip chain (the false argument). Every slot up to
            // capacity is filled before the pool is used.
            for (int i = 0; i < capacity; ++i) {
                Texture2D texture = new Texture2D(width, height, format, false);
                texture.filterMode = filter_mode;
                texture.wrapMode = wrap_mode;
                _pool[i] = texture;
            }
            _width = width;
            _height = height;
            _format = format;
            _filter_mode = filter_mode;
            _wrap_mode = wrap_mode;
            
        }
        /// @brief Destroy the pool. The pool should not be accessed after this function is called
        public void Dispose() {
            for (int i = 0; i < capacity; ++i) {
                var curTexture = _pool[i];
                _pool[i] = null;
                // The slot is cleared before destroying. DestroyImmediate frees the texture at
                // once instead of at the end of the frame.
                UnityEngine.Object.DestroyImmediate(curTexture);
            }
        }

        /// @copydoc Pool::Grow()
        public override PoolStatus Grow() {
            // Only the slots from the old capacity upward are filled, so textures already in the
            // pool are kept as they are.
            uint lastIndex = capacity; // last index before growing
            if (base.Grow() == PoolStatus.SUCCESS) { // Doubles pool capacity and sets the _grow_size 
                for (uint i = lastIndex; i < capacity; ++i) {
                    Texture2D texture = new Texture2D(_width, _height, _format, false);
                    texture.filterMode = _filter_mode;
                    texture.wrapMode = _wrap_mode;
                    this._pool[i] = texture;
                }
                return PoolStatus.SUCCESS;
            }
            return PoolStatus.GROWING_FAILED;
        }
        private int _width; 
        private int _height;
        private TextureFormat _format;
        private FilterMode _filter_mode;
        private TextureWrapMode _wrap_mode;
    }

    /// @brief Opaque struct to give access to a texture from the pool
    public class VolumeTextureReference : InternalReference {
    }
}
