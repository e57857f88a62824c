using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

/// <summary>
/// A part of the survival game that writes its state into the saved game and reads it back.
/// </summary>
public interface ISaveable
{
    void SaveGame(BinaryFormatter bf, FileStream file);
    void LoadGame(BinaryFormatter bf, FileStream file);
}
