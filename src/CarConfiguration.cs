/*
 * Holds a car's colour, wheels and powerup ids, converting them to and from JSON and copying them
 * into event parameters.
 */
using UnityEngine;
using System.Collections.Generic;

public struct CarConfiguration
{
	public string color;	// car color id
	public string wheels;	// wheels id
	public string powerup;	// powerup id

	public static CarConfiguration FromJsonString(string jsonString)
	{
		// Null or empty input gives a configuration whose ids are all null.
		if (string.IsNullOrEmpty(jsonString)) return new CarConfiguration();
		return JsonUtility.FromJson<CarConfiguration>(jsonString);
	}

	public string ToJsonString()
	{
		return JsonUtility.ToJson(this);
	}

	public void AddToEventParams(Dictionary<string, object> args)
	{
		if (args == null) return;

		// Empty ids are skipped, so any existing keys in args are left untouched.
		if (!string.IsNullOrEmpty(color)) args["car.color"] = color;
		if (!string.IsNullOrEmpty(wheels)) args["car.wheels"] = wheels;
		if (!string.IsNullOrEmpty(powerup)) args["car.powerup"] = powerup;
	}
}
