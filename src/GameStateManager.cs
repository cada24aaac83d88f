using System;
using System.Text;

/// <summary>
/// Writes the game state to the save file and reads it back. The file is encoded with EncodeData.
/// </summary>
public class GameStateManager
{
	private static GameStateManager _instance;
	public static GameStateManager Instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = new GameStateManager();
			}

			return _instance;
		}
	}

	/// <summary>
	/// The player accepted the terms of use and the privacy policy.
	/// </summary>
	public bool gdprAccepted;

	/// <summary>
	/// Shortest time between two saves made through SaveToFileWithMaxFrequency.
	/// </summary>
	private const double minSaveIntervalSeconds = 10;

	private DateTime lastFrequentSave = DateTime.MinValue;

	private static readonly byte[] encodingKey = Encoding.ASCII.GetBytes("game-save:encoding-key");

	/// <summary>
	/// Writes the whole game state to the save file; with uploadToCloud the save is also sent to
	/// the cloud save when that is enabled.
	/// </summary>
	public void SaveToFile(bool uploadToCloud = true)
	{
		throw new NotImplementedException("start");
	}

	/// <summary>
	/// Saves unless the last save made this way is more recent than minSaveIntervalSeconds.
	/// </summary>
	public void SaveToFileWithMaxFrequency()
	{
		if ((DateTime.Now - lastFrequentSave).TotalSeconds < minSaveIntervalSeconds)
		{
			return;
		}

		lastFrequentSave = DateTime.Now;
		SaveToFile();
	}

	/// <summary>
	/// Replaces the current game state with the given save file contents (as written by
	/// SaveToFile) and applies it to the running game.
	/// </summary>
	public void OverrideAndLoadGameData(byte[] data)
	{
		throw new NotImplementedException("start");
	}

	/// <summary>
	/// Puts the game back to the state of a new player.
	/// </summary>
	public void ResetGameState()
	{
		throw new NotImplementedException("start");
	}

	/// <summary>
	/// The game's file encoding: each byte is XORed with a fixed key sequence. Applying it to
	/// encoded data gives back the original, so the same call encodes and decodes.
	/// </summary>
	public static byte[] EncodeData(byte[] data)
	{
		byte[] result = new byte[data.Length];
		for (int i = 0; i < data.Length; i++)
		{
			result[i] = (byte)(data[i] ^ encodingKey[i % encodingKey.Length]);
		}
		return result;
	}
}
