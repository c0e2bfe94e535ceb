using System.IO;

/// <summary>
/// Game-wide references, options and file helpers.
/// </summary>
public static class Global
{
    public enum LoadType { New, Existed }

    public static PlayerController playerController;
    public static UI_Controller uiController;
    public static CloudController cloudController;
    public static FrameRateDisplay fpsDisplay;

    public static LoadType loadType;
    public static bool bAudioOn = true;

    /// <summary>
    /// Writes each char as 2 little-endian bytes, so every char code (0 and lone surrogates
    /// included) comes back from ReadFile.
    /// </summary>
    public static void WriteFile(string path, string text)
    {
        byte[] bytes = new byte[text.Length * 2];
        for (int i = 0; i < text.Length; i++)
        {
            bytes[i * 2] = (byte)text[i];
            bytes[i * 2 + 1] = (byte)(text[i] >> 8);
        }
        File.WriteAllBytes(path, bytes);
    }

    public static string ReadFile(string path)
    {
        byte[] bytes = File.ReadAllBytes(path);
        char[] chars = new char[bytes.Length / 2];
        for (int i = 0; i < chars.Length; i++)
        {
            chars[i] = (char)(bytes[i * 2] | (bytes[i * 2 + 1] << 8));
        }
        return new string(chars);
    }

    /// <summary>
    /// Rounds to the given number of decimal digits, e.g. Round(1.2345f, 2) gives 1.23.
    /// </summary>
    public static float Round(float value, int digits)
    {
        return (float)System.Math.Round(value, digits);
    }
}
