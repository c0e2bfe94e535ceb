using System;
using TelsaVel;
using System.IO.Compression;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;
using UnityEngine.Profiling;
using Firebase.Messaging;

namespace TelsaVel
{
    /// <summary>
    /// Pairs a spawned object with its Index.
    /// </summary>
    public class AdditionalInformation
    {
        public GameObject spawnedObj;
        public Index index;
    }

    /// <summary>
    /// Holds a voxel's data value and its direction.
    /// </summary>
    public class CustomVoxelData
    {
        public ushort data;
        public ushort dir;

        public CustomVoxelData(ushort _data, ushort _dir)
        {
            data = _data;
            dir = _dir;
        }
    }

}
