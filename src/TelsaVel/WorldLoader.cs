using System;
using TelsaVel;
using System.IO.Compression;
using UnityEngine;
using UnityEngine.UI;

namespace TelsaVel
{
    /// <summary>
    /// Scene 0's script: starts the store, then loads the game scene.
    /// </summary>
    public class WorldLoader : MonoBehaviour
    {
        private void Awake()
        {
            IAPController.Instance.Init();
        }

        /// <summary>
        /// In Start, so the store object has run its own Start (DontDestroyOnLoad) before the
        /// scene switch at the end of this frame.
        /// </summary>
        private void Start()
        {
            UnityEngine.SceneManagement.SceneManager.LoadScene(1);
        }
    }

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
