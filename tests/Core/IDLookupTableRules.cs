using Diva.Utilities;
using Xunit;

namespace Tests.Core
{
    public class IDLookupTableRules
    {
        [Fact]
        public void AddRemoveAndGrowRefuseStaleIds()
        {
            IDLookupTable table = new IDLookupTable(2);
            ID a = new ID(), b = new ID(), c = new ID();
            Assert.Equal(LookupStatus.SUCCESS, table.Add(ref a));
            Assert.Equal(LookupStatus.SUCCESS, table.Add(ref b));
            Assert.NotEqual(a._id, b._id);
            Assert.Equal(LookupStatus.TABLE_FULL, table.Add(ref c));

            Assert.Equal(LookupStatus.SUCCESS, table.Remove(a));
            Assert.Equal(LookupStatus.INVALID_ID, table.Remove(a));
            // The freed slot is handed out again under a new id; the old one stays refused.
            Assert.Equal(LookupStatus.SUCCESS, table.Add(ref c));
            Assert.Equal(IDLookupTable.GetIndex(a), IDLookupTable.GetIndex(c));
            Assert.NotEqual(a._id, c._id);
            Assert.Equal(LookupStatus.INVALID_ID, table.Remove(a));
            ID crafted = new ID { _id = IDLookupTable.CraftID(IDLookupTable.GetIndex(c), 0) };
            Assert.Equal(LookupStatus.INVALID_ID, table.Remove(crafted));

            Assert.Equal(LookupStatus.SUCCESS, table.Grow());
            ID d = new ID(), e = new ID();
            Assert.Equal(LookupStatus.SUCCESS, table.Add(ref d));
            Assert.Equal(LookupStatus.SUCCESS, table.Add(ref e));
            Assert.Equal(LookupStatus.TABLE_FULL, table.Add(ref crafted));
            Assert.True(IDLookupTable.GetIndex(d) >= 2 && IDLookupTable.GetIndex(e) >= 2);
            Assert.Equal(LookupStatus.SUCCESS, table.Remove(b));
            Assert.Equal(LookupStatus.SUCCESS, table.Remove(e));
        }
    }
}
