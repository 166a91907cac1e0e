/*
 * Keeps the local save string in memory only, with no persistence.
 */
using UnityEngine;
using UniRx;

public class MemorySaveProvider : ILocalSaveProvider {

	private string mData;

	public string ReadData() {
		return mData;
	}

	public void WriteData(string data) {
		mData = data;
	}
}
