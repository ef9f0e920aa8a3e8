/*
 * Declares IOStatus, where SUCCESS is 0 and INVALID_FILE is -1.
 */
using UnityEngine;
using Valve.VR;

namespace Diva.Interface
{
    public enum IOStatus
    {
        INVALID_FILE = -1,
        SUCCESS = 0,
    }
}
