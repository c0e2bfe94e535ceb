/*
 * Saves and restores spawned characters as one text file in the world folder. CompressData writes
 * the list count as one char, then for each character its voxelID as one char and its position as
 * an invariant-culture "x,y,z" line. DecompressData reads the same layout back and asks the
 * voxel's character events component to spawn each one.
 */
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using UnityEngine;
using TelsaVel;

public class CharacterData : MonoBehaviour
{
    public List<Character_AI> m_Data = new List<Character_AI>();

    private void Awake()
    {
        
    }

    public void SaveData()
    {
        if (!Directory.Exists(Engine.WorldPath))
        {
            Directory.CreateDirectory(Engine.WorldPath);
        }

        Global.WriteFile(Engine.WorldPath + "CharacterData.pix", CompressData());
        Debug.Log("Characters Saved");
    }

    public void LoadData()
    {
        if (File.Exists(Engine.WorldPath + "CharacterData.pix"))
        {
            DecompressData(Global.ReadFile(Engine.WorldPath + "CharacterData.pix"));
        }
    }

    #region compress data

    public string CompressData()
    {
        string returnString = string.Empty;

        using (StringWriter stringWriter = new StringWriter())
        {
            int characterCount = m_Data.Count;
            // Count and ID are stored as raw UTF-16 chars, so each fits only 0 to 65535; e.g. two
            // characters start the text with char 2.
            stringWriter.Write((char)characterCount); // - number of characters

            int charID = 0;
            Vector3 pos;

            for (int i = 0; i < characterCount; i++)
            {
                charID = m_Data[i].voxelID;
                pos = m_Data[i].transform.position;

                stringWriter.Write((char)charID); // - character ID
                // Invariant culture keeps '.' as the decimal mark so commas split cleanly; e.g.
                // (1.5, 2, -3) is written "1.5,2,-3".
                stringWriter.WriteLine(pos.x.ToString(CultureInfo.InvariantCulture) + "," + pos.y.ToString(CultureInfo.InvariantCulture) + "," + pos.z.ToString(CultureInfo.InvariantCulture)); // - character position
            }

            returnString = stringWriter.ToString();
            stringWriter.Flush();
        }

        return returnString;
    }

    public void DecompressData(string data)
    {
        using (StringReader stringReader = new StringReader(data))
        {
            // Read returns -1 on empty text, so the loop then runs no times.
            int characterCount = stringReader.Read();
            int charID = 0;
            Vector3 pos;

            for (int i = 0; i < characterCount; i++)
            {
                charID = stringReader.Read();
                pos = ToVector3(stringReader.ReadLine());

                // IDs whose object has no character events component are read and skipped.
                GameObject go = Engine.GetVoxelGameObject((ushort)charID);

                if (go.GetComponent<TelsaVel.VoxelCharacterEvents>() != null)
                {
                    go.GetComponent<TelsaVel.VoxelCharacterEvents>().SpawnCharacter(pos, (ushort)charID);
                }
            }
        }
    }

    private Vector3 ToVector3(string st)
    {
        string[] sArray = st.Split(',');

        Vector3 result = Vector3.zero;

        // A line without exactly three parts gives zero, and a part that fails to parse leaves
        // that component zero.
        if (sArray.Length == 3)
        {
            float.TryParse(sArray[0], NumberStyles.Float, CultureInfo.InvariantCulture, out result.x);
            float.TryParse(sArray[1], NumberStyles.Float, CultureInfo.InvariantCulture, out result.y);
            float.TryParse(sArray[2], NumberStyles.Float, CultureInfo.InvariantCulture, out result.z);
        }

        return result;
    }

    #endregion
}
