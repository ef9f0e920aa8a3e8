using System.Linq;
using Diva.Utilities;
using Xunit;

namespace Tests.Core
{
    public class PoolRules
    {
        [Fact]
        public void GrowingAPoolWithFreeSlotsHandsEachSlotOutOnce()
        {
            Pool<int, InternalReference> pool = new Pool<int, InternalReference>(4);
            InternalReference[] handles = Enumerable.Range(0, 8).Select(i => new InternalReference()).ToArray();
            for (int i = 0; i < 3; i++)
                Assert.Equal(PoolStatus.SUCCESS, pool.Allocate(ref handles[i]));
            Assert.Equal(PoolStatus.SUCCESS, pool.Grow());
            for (int i = 3; i < 8; i++)
                Assert.Equal(PoolStatus.SUCCESS, pool.Allocate(ref handles[i]));
            Assert.Equal(Enumerable.Range(0, 8).Select(i => (uint)i), handles.Select(h => h._index).OrderBy(i => i));
        }
    }
}
