/*
 * Holds one save payload as either raw bytes or a Base64 string, and converts to the other form on
 * first request by caching it in the struct's own field. Compare checks equality by bytes when
 * both sides hold bytes, and otherwise by Base64 text.
 */
using System;
using UnityEngine;

public struct CloudSave {

	/// <summary>
	/// Either field may be null, and isEmpty is true only when both are null.
	/// </summary>
	private string mDataBase64;
	private byte[] mData;

	public CloudSave(string dataBase64) {
		mDataBase64 = dataBase64;
		mData = null;
	}

	public CloudSave(byte[] data) {
		mDataBase64 = null;
		mData = data;
	}
		
	public byte[] data {
		get {
			if(mData != null) {
				return mData;
			}
			try{
				if(mDataBase64 != null) {
					// Invalid Base64 throws here. The exception is logged, mData stays null, and
					// the getter returns null.
					mData = Convert.FromBase64String(mDataBase64);
				}
			} catch(Exception exception){
				Debug.LogException(exception);
			}
			return mData;
		}
	}

	public string dataBase64 {
		get {
			if(mDataBase64 != null) {
				return mDataBase64;
			}
			if(mData != null) {
				mDataBase64 = Convert.ToBase64String(mData);
			}
			return mDataBase64;
		}
	}

	public bool isEmpty {
		get {
			return mData == null && mDataBase64 == null;
		}
	}

	public void SetData(byte[] data) {
		mDataBase64 = null;
		mData = data;
	}

	/// <summary>
	/// Stores both forms as given, without checking that the string encodes the bytes, and each
	/// getter returns its form as stored.
	/// </summary>
	public void SetData(byte[] data, string base64) {
		mData = data;
		mDataBase64 = base64;
	}


	public static bool Compare(CloudSave s1, CloudSave s2) {
		if(s1.mData != null && s2.mData != null) {
			if(ReferenceEquals(s1.mData, s2.mData)) {
				return true;
			}

			byte[] b1 = s1.mData;
			byte[] b2 = s2.mData;

			int l1 = b1.Length;
			int l2 = b2.Length;

			if(l1 != l2) {
				return false;
			}
			for(int i = 0; i < l1; ++i) {
				if(b1[i] != b2[i]) {
					return false;
				}
			}

			return true;
		}
		// Reached when at least one side lacks bytes. dataBase64 encodes any bytes it has, so a
		// bytes-only save {1,2,3} matches a string-only save "AQID".
		if(s1.dataBase64 != null && s2.dataBase64 != null) {
			if(ReferenceEquals(s1.dataBase64, s2.dataBase64)) {
				return true;
			}

			string b1 = s1.dataBase64;
			string b2 = s2.dataBase64;

			int l1 = b1.Length;
			int l2 = b2.Length;

			if(l1 != l2) {
				return false;
			}
			for(int i = 0; i < l1; ++i) {
				if(b1[i] != b2[i]) {
					return false;
				}
			}

			return true;
		}
		// Two empty saves count as equal, while one empty and one filled falls through to false.
		if(s1.mData == null && s2.mData == null && s1.mDataBase64 == null && s2.mDataBase64 == null) {
			return true;
		}
		return false;
	}
}
