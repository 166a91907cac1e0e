/*
 * String extension methods that let an audio ID play itself by forwarding to AudioController.Play.
 * Each overload passes its position, parent, volume, delay and start-time arguments straight
 * through.
 */
using UnityEngine;
using System;

public static class AudioExtensions
{
	public static void PlayAudio(this String audioID)
	{
		// Null or empty IDs return before reaching AudioController, so callers can pass an unset
		// ID field. Every overload repeats this guard.
		if(String.IsNullOrEmpty(audioID)) return;
		AudioController.Play(audioID);
	}

	public static void PlayAudio(this String audioID, float volume, float delay = 0, float startTime = 0)
	{
		if(String.IsNullOrEmpty(audioID)) return;
		AudioController.Play(audioID, volume, delay, startTime);
	}

	public static void PlayAudio(this String audioID, Transform parentObj)
	{
		if(String.IsNullOrEmpty(audioID)) return;
		AudioController.Play(audioID, parentObj);
	}

	public static void PlayAudio(this String audioID, Transform parentObj, float volume, float delay = 0, float startTime = 0)
	{
		if(String.IsNullOrEmpty(audioID)) return;
		AudioController.Play(audioID, parentObj, volume, delay, startTime);
	}

	public static void PlayAudio(this String audioID, Vector3 worldPosition, Transform parentObj = null)
	{
		if(String.IsNullOrEmpty(audioID)) return;
		AudioController.Play(audioID, worldPosition, parentObj);
	}

	public static void PlayAudio(this String audioID, Vector3 worldPosition, Transform parentObj, float volume, float delay = 0, float startTime = 0)
	{
		if(String.IsNullOrEmpty(audioID)) return;
		AudioController.Play(audioID, worldPosition, parentObj, volume, delay, startTime);
	}
}
