using System;

using UnityEngine;

namespace Diva.Utilities
{
    /// <summary>
    /// Handle into a Pool: a slot index plus the generation it was issued with.
    /// </summary>
    public class InternalReference
    {
        public uint _index;
        public uint _generation;

        public InternalReference() {}
    }

    public class Texture2DReference : InternalReference {
        public Texture2DReference() { }
    }

    /// <summary>
    /// Fixed-capacity slot pool with a free list stored as next-index links. A handle stays valid
    /// while its generation matches the slot's.
    /// </summary>
    public class Pool<T, U> where U : InternalReference {
        private uint _capacity;                  // How many objects can our pool hold?
        private uint _freelist_dequeue;          // Where are we allocating objects from?
        private uint _freelist_enqueue;          // Where are we returning objects from?
        private uint _num_objects;               // How many objects are currently active?

        private uint[] _free_list;               // Keeps track of what outside buffers are free to be used
        private uint[] _generations;             // Generations for indexing into each external array.

        protected T[] _pool;          // What are we containing

        /*
         * CAPACITY is the memory capacity of the pool.
         */
        public uint capacity {
            get { return _capacity; }
        }

        public Pool(int initial_size) {
            // Capacity must be a power of two, because the masks below wrap the last link to 0.
            uint size = Math.RoundUpToPower2((uint)initial_size);
            _capacity = size;
            _freelist_dequeue = 0;
            // Free slots are chained 0 → 1 → … → size-1 → 0. Allocate takes the dequeue head, and
            // freed slots go after the enqueue tail.
            _freelist_enqueue = size - 1;
            _num_objects = 0;

            _free_list = new uint[size];
            _generations = new uint[size];
            _pool = new T[size];

            for(uint i = 0; i < size; ++i) {
                // With size 8, slot 7 links back to 0.
                _free_list[i] = (i + 1) & (size - 1);
            }
        }

        public bool HasSpace(uint n) {
            return ((_num_objects + n) <= _capacity);
        }

        /*
         * Grow our buffers. Basically, we need to twice our size
         * This can be slow, so be cautious.
         */ 
        public virtual PoolStatus Grow() {
            // Doubles capacity; 8 → 16 links new slots 8 → 9 → … → 15 → 0. _capacity still holds
            // the old size until the end, and the full-pool check relies on that.
            uint new_size = _capacity * 2;

            // Allocate all of our new memory
            uint[] new_freelist, new_generations;
            T[] new_pool;

            try {
                new_freelist = new uint[new_size];
                new_generations = new uint[new_size];
                new_pool = new T[new_size];
            }
            catch (OutOfMemoryException) {
                // Free all of our memory (set it to null entirely)
                new_freelist = null;
                new_generations = null;
                new_pool = null;

                // Nothing has been replaced yet, so the pool keeps its old arrays and capacity.
                return PoolStatus.GROWING_FAILED;
            }

            // Copy all of our old objects to the new array
            _free_list.CopyTo(new_freelist, 0);
            for (uint i = _capacity; i < new_size; ++i) {
                new_freelist[i] = (i + 1) & (new_size - 1);
            }

            _generations.CopyTo(new_generations, 0);
            _pool.CopyTo(new_pool, 0);

            // Modify the indices such that the memory allocation actually works.
            if (_capacity == _num_objects) {
                // We have nothing free, and have to switch the dequeue to the next largest size
                // then we know when to reallocate more space.
                _freelist_dequeue = _capacity; // Set the dequeue to our initial capacity space (i.e. ignore the enqueued indices)
            }

            new_freelist[_freelist_enqueue] = _capacity; // Link the old tail to the start of the new region
            _freelist_enqueue = new_size - 1;       // Set our enqueue index to our new size

            // Reassign our pointers...
            _free_list = new_freelist;
            _generations = new_generations;
            _pool = new_pool;

            // Update our capacity
            // DO THIS LAST!
            _capacity = new_size;

            return PoolStatus.SUCCESS;
        }

        /*
         * Allocate one free object. It's faster to request one at a time due
         * to how this is defined.
         *  
         * Setting an output_handle to invalid indices (0xffffffff) will result in
         * undefined behaviour, by design. Please check the return values.
         */ 
        public PoolStatus Allocate(ref U output_handle) {
            // A full pool returns POOL_FULL without touching output_handle, so callers can Grow
            // and retry. output_handle must already be an object; its fields are overwritten.
            if (_num_objects >= _capacity) { return PoolStatus.POOL_FULL; } 

            // Get the index of the free object
            uint freeIndex = _freelist_dequeue;

            // Assign the next free object to our dequeue list
            _freelist_dequeue = _free_list[freeIndex];

            // Update the number of objects
            _num_objects++;

            // Retrieve the free object (also copy the memory to our handle)
            output_handle._index = freeIndex;
            // The generation changes only on Deallocate, which is what invalidates this handle.
            output_handle._generation = _generations[freeIndex];

            return PoolStatus.SUCCESS;
        }

        /*
         * Check the generation counts and deallocate one single handle.
         * Generation counting is used to track which objects are handled within
         * our pool.
         * 
         * This resets the handle, sets the generation to the next generation, and
         * returns it to the free-list. It will be runtime quick with a large number 
         * of objects.
         */ 
        public virtual PoolStatus Deallocate(U handle) {
            if (IsHandleValid(handle)) {
                // Bumping the slot's generation makes every earlier handle to it fail
                // IsHandleValid, so a second free of the same handle is rejected.
                uint deallocate_idx = handle._index;

                // Update our dequeue index if applicable
                if (_num_objects == _capacity) {
                    // When the pool is full, the dequeue head points at a used slot, so the freed
                    // slot becomes the next one handed out.
                    _freelist_dequeue = deallocate_idx;
                }

                // Update our indices
                _generations[deallocate_idx]++;
                // Link the freed slot after the current tail, then make it the tail.
                _free_list[_freelist_enqueue] = deallocate_idx;
                _freelist_enqueue = deallocate_idx;

                // Update the number of objects
                _num_objects--;
                
                return PoolStatus.SUCCESS;
            }

            return PoolStatus.POOL_FULL;
        }

        /* [Protected]
         * Determines if the handle is a valid one by checking
         * if the handle's generation is the same as the pool
         */
        protected bool IsHandleValid(U handle) {
            // handle._index must be below capacity, or the array lookup throws.
            return (_generations[handle._index] == handle._generation);
        }

        public PoolStatus GetObject(U handle, out T output) {
            if (IsHandleValid(handle)) {
                output = _pool[handle._index];
                return PoolStatus.SUCCESS;
            } else {
                // Invalid handles get default(T), so output is always assigned.
                output = default(T);
                return PoolStatus.INVALID_HANDLE;
            }
        }
    }
}
