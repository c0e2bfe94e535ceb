using System.Collections.Generic;
using UnityEngine;

namespace TelsaVel
{
    /// <summary>
    /// Carries a finished chunk mesh from the worker thread to ChunkMeshCreator.Update.
    /// </summary>
    public class SBS
    {
        public List<Vector3> Vertices;
        public List<Vector2> UVs;
        public int FaceCount;
        public List<Vector3> SolidColliderVertices;
        public List<int> SolidColliderFaces;
        public int SolidFaceCount;
        public List<Vector3> NoCollideVertices;
        public List<int> NoCollideFaces;

        // The worker thread assigns the results one by one while Update polls Faces on the main
        // thread, so Faces reads null until NoCollideFaceCount, assigned last, publishes them all.
        private List<List<int>> m_Faces;
        private int m_NoCollideFaceCount;
        private volatile bool m_Ready;

        public List<List<int>> Faces
        {
            get { return m_Ready ? m_Faces : null; }
            set
            {
                m_Ready = false;
                m_Faces = value;
            }
        }

        public int NoCollideFaceCount
        {
            get { return m_NoCollideFaceCount; }
            set
            {
                m_NoCollideFaceCount = value;
                m_Ready = true;
            }
        }
    }
}
