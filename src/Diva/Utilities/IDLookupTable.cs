namespace Diva.Utilities
{
    /// <summary>
    /// An id handed out by an IDLookupTable: the slot index in the low 16 bits, the slot's
    /// generation in the high 16 bits. The default id (0) is never handed out.
    /// </summary>
    public struct ID
    {
        public uint _id;
    }

    /// <summary>
    /// Table of ids with a free list of slots. Each Add bumps the slot's generation, so an id that
    /// was removed, or whose slot was handed out again, is refused.
    /// </summary>
    public class IDLookupTable
    {
        private const ushort FREE = ushort.MaxValue;

        private Index[] _indices;
        private ushort _free;

        public IDLookupTable(int capacity)
        {
            _indices = new Index[0];
            _free = FREE;
            Resize(capacity);
        }

        public static uint CraftID(int index, int generation)
        {
            return (uint)generation << 16 | (uint)index;
        }

        public static int GetIndex(ID id)
        {
            return (int)(id._id & 0xFFFF);
        }

        public LookupStatus Add(ref ID id)
        {
            if (_free == FREE)
            {
                return LookupStatus.TABLE_FULL;
            }
            ushort slot = _free;
            _free = _indices[slot]._next;
            _indices[slot]._id._id += 1u << 16;
            _indices[slot]._index = slot;
            id = _indices[slot]._id;
            return LookupStatus.SUCCESS;
        }

        public LookupStatus Remove(ID id)
        {
            int slot = GetIndex(id);
            if (slot >= _indices.Length || _indices[slot]._index == FREE || _indices[slot]._id._id != id._id)
            {
                return LookupStatus.INVALID_ID;
            }
            _indices[slot]._index = FREE;
            _indices[slot]._next = _free;
            _free = (ushort)slot;
            return LookupStatus.SUCCESS;
        }

        /// <summary>
        /// Doubles the capacity; slots are 16-bit, so the table cannot pass 65535 slots.
        /// </summary>
        public LookupStatus Grow()
        {
            return Resize(_indices.Length * 2);
        }

        private LookupStatus Resize(int capacity)
        {
            if (capacity > FREE)
            {
                return LookupStatus.TABLE_FULL;
            }
            int old_capacity = _indices.Length;
            System.Array.Resize(ref _indices, capacity);
            // The new slots are chained in order in front of the old free list.
            for (int i = capacity - 1; i >= old_capacity; i--)
            {
                _indices[i]._id._id = (uint)i;
                _indices[i]._index = FREE;
                _indices[i]._next = _free;
                _free = (ushort)i;
            }
            return LookupStatus.SUCCESS;
        }
    }
}
