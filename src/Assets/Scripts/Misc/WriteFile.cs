/*
 * Saves text to a file through the static instance set in Awake, then logs the character count and
 * the absolute path.
 */
using System.IO;
using UnityEngine;

public class WriteFile : MonoBehaviour
{
    public static WriteFile instance;

    void Awake()
    {
        instance = this;
    }

    // Writes (overwrites) the file in the working directory.
    public void WriteString(string text, string fileName = "gameData.txt")
    {
        File.WriteAllText(fileName, text);
        Debug.Log("Written " + text.Length + " characters to " + Path.GetFullPath(fileName));
    }
}
