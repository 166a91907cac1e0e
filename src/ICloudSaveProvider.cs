/*
 * Cloud save contract: an observable stream of CloudSave values, plus save and synchronize calls.
 */
using UnityEngine;
using System;
using UniRx;

public interface ICloudSaveProvider
{
	IObservable<CloudSave> cloudSave { get; }
	void Save( CloudSave cloudSave );
	void Synchronize();
}
