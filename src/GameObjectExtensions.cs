/*
 * Component lookup helpers that fail loudly. AssertComponent throws when the object or the
 * requested component is missing, and GetOrAddComponent creates the component if it is absent.
 */
using UnityEngine;
using System;

public static class GameObjectExtensions 
{
	public static T AssertComponent<T>(this Component obj)
	{
		if(obj==null) {
			throw new NullReferenceException("Component reference is null");
		}

		T ret = obj.GetComponent<T>();
		
		if(ret==null) {
			// The message names both the missing type and the object, so the failing object can be
			// found in the scene.
			throw new Exception("Cannot find required component "+typeof(T).Name+" in game object "+obj.name);
		}
		
		return ret;
	}

	public static T AssertComponent<T>(this GameObject obj)
	{
		if(obj==null) {
			throw new NullReferenceException("GameObject reference is null");
		}
		
		T ret = obj.GetComponent<T>();
		
		if(ret==null) {
			throw new Exception("Cannot find required component "+typeof(T).Name+" in game object "+obj.name);
		}
		
		return ret;
	}

	public static T GetOrAddComponent<T>(this GameObject obj) where T : Component
	{
		if(obj==null) {
			throw new NullReferenceException("GameObject reference is null");
		}

		T comp = obj.GetComponent<T>();
		// Adds the component only when it is missing, so repeated calls return the same component.
		if(comp==null) {
			comp = obj.AddComponent<T>();
		}

		return comp;
	}
}
