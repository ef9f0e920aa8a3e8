/*
 * Drives an ID lookup table through adds, removal of a stored ID and of a hand-built one, growth,
 * and removal followed by re-adding. It logs the IDs and indices handed out but checks no results.
 */
using Diva.Utilities;
using System.Collections.Generic;
using UnityEngine;

public class IDLookupTableTests : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        IDLookupTable table = new IDLookupTable(2);

        ID id = new ID();

        for (uint i = 0; i < 2; ++i)
        {
            table.Add(ref id);
        }

        ID id2 = new ID();

        table.Add(ref id2);

        table.Remove(id);
        // CraftID builds an ID from two parts, here both zero, and the next Remove is run on it.
        id._id = IDLookupTable.CraftID(0, 0);

        table.Remove(id);

        table.Add(ref id2);

        table.Add(ref id2);
        table.Add(ref id2);


        table = new IDLookupTable(2);

        table.Add(ref id);
        table.Add(ref id2);

        table.Grow();

        ID idf = new ID();
        ID idff = new ID();

        table.Add(ref idf);
        Debug.Log(idf._id);
        table.Add(ref idff);
        Debug.Log(idff._id);

        table.Remove(idf);
        table.Remove(idff);

        table.Add(ref idf);
        Debug.Log(IDLookupTable.GetIndex(idf));
        table.Add(ref idff);
        Debug.Log(IDLookupTable.GetIndex(idff));

        table.Remove(idf);
        table.Remove(idff);
    }

    // Update is called once per frame
    void Update()
    {

    }
}
