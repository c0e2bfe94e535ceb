/*
 * Keeps banner texts grouped per chunk, storing chunk and voxel indices as Vector3 so Unity can
 * serialize them. AddBannerToInfo finds the chunk entry and then the voxel entry, overwriting
 * existing text or appending new entries. GetBannerText walks the same two-level lookup without
 * changing anything. Both do linear scans, turning each stored vector back into an Index through
 * Engine.VectorToIndex before comparing.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using TelsaVel;

public class BannerInfo : MonoBehaviour
{
    /// <summary>
    /// AddBannerToInfo appends a chunk entry only when no stored one matches, so the entries it
    /// creates never repeat a chunk.
    /// </summary>
    public List<ChunkData> ChunkOfBanners = new List<ChunkData>();

    [Serializable]
    public class BannerData
    {
        public Vector3 voxelIndex;
        public string text = String.Empty;

        public Index GetVoxelIndex()
        {
            return Engine.VectorToIndex(voxelIndex);
        }
    }

    [Serializable]
    public class ChunkData
    {
        public Vector3 chunkIndex;
        public List<BannerData> listBannerData = new List<BannerData>();

        public Index GetChunkIndex()
        {
            return Engine.VectorToIndex(chunkIndex);
        }
    }

    public void AddBannerToInfo(VoxelInfo voxelInfo, string text)
    {
        BannerData bannerData;

        for (int i = 0; i < ChunkOfBanners.Count; i++)
        {
            // The first matching chunk handles the call and returns inside this branch, so the new
            // chunk entry at the end is only built when nothing matched.
            if (ChunkOfBanners[i].GetChunkIndex().IsEqual(voxelInfo.chunk.ChunkIndex))
            {
                for (int j = 0; j < ChunkOfBanners[i].listBannerData.Count; j++)
                {
                    if (ChunkOfBanners[i].listBannerData[j].GetVoxelIndex().IsEqual(voxelInfo.index))
                    {
                        // A second banner text for the same voxel replaces the first rather than
                        // adding a duplicate entry.
                        ChunkOfBanners[i].listBannerData[j].text = text;
                        return;
                    }
                }
                
                bannerData = new BannerData();
                bannerData.voxelIndex = voxelInfo.index.ToVector3();
                bannerData.text = text;
                ChunkOfBanners[i].listBannerData.Add(bannerData);
                return;
            }
        }

        ChunkData chunkData = new ChunkData();
        chunkData.chunkIndex = voxelInfo.chunk.ChunkIndex.ToVector3();
        bannerData = new BannerData();
        bannerData.voxelIndex = voxelInfo.index.ToVector3();
        bannerData.text = text;
        chunkData.listBannerData.Add(bannerData);
        ChunkOfBanners.Add(chunkData);
    }

    public string GetBannerText(Index chunkIndex, Index voxelIndex)
    {
        for (int i = 0; i < ChunkOfBanners.Count; i++)
        {
            if (ChunkOfBanners[i].GetChunkIndex().IsEqual(chunkIndex))
            {
                for (int j = 0; j < ChunkOfBanners[i].listBannerData.Count; j++)
                {
                    if (ChunkOfBanners[i].listBannerData[j].GetVoxelIndex().IsEqual(voxelIndex))
                    {
                        return ChunkOfBanners[i].listBannerData[j].text;
                    }
                }
            } 
        }
        // Returned when either the chunk or the voxel is missing, and also when the stored text is
        // itself empty, so callers cannot tell those cases apart.
        return String.Empty;
    }
}
