using UnityEngine;
using System.Collections.Generic;

/// Use this to attach a global object path to a game object.
public class AnchoredObject : MonoBehaviour {
  /// <summary>
  /// Registry key; taken from the object name at Awake, so renaming the object later does not
  /// change it.
  /// </summary>
  private string mPath;
  /// <summary>
  /// Shared across scenes; a later object with the same name replaces the earlier entry.
  /// </summary>
  private static Dictionary<string, GameObject> msObjects = new Dictionary<string, GameObject>();
  
  void Awake() {
    mPath = gameObject.name;
    if (transform.parent != null) {
      Debug.LogError("Anchored objects must be root objects!");
    }
    // Only play mode registers, so editor-time Awake calls leave the shared registry untouched.
    if (Application.isPlaying) {
      msObjects[mPath] = gameObject;
    }
  }

  void OnDestroy() {
    // No locking is needed here, since no code should be instantiating multiple
    // scenes at the same time...
    GameObject registered;
    if (Application.isPlaying && msObjects.TryGetValue(mPath, out registered) && registered == gameObject) {
      msObjects.Remove(mPath);
    }
  }

  /// Find a global object anchor by name.
  /// @param anchorName The root object that was anchored on startup.
  /// @return The found global object.
  public static GameObject FindAnchorGameObject(string anchorName) {
    GameObject obj = null;
    msObjects.TryGetValue(anchorName, out obj);
    // A missing name and a registered object that Unity has since destroyed both compare equal to
    // null here and throw.
    if (obj == null) {
      throw new System.Exception("Cannot find global anchor object with name: " + anchorName);
    }
    return obj;
  }

  /// Find a global object anchor by name, and return a component of it.
  /// @param anchorName The root object that was anchored on startup.
  /// @param T The type of the component we're going to anchor.
  /// @return The component in the found global object.
  public static T FindAnchor<T>(string anchorName) {
    GameObject anchorObject = FindAnchorGameObject(anchorName);
    return anchorObject.AssertComponent<T>();
  }

  /// Find an object @c childName that's parented to @c anchorName.
  /// @param anchorName The root object that was anchored on startup.
  /// @param childName A child name of @c anchorName.
  /// @return A found anchor child.
  /// @throw If the child cannot be found, this will throw an exception.
  public static GameObject FindObject(string anchorName, string childName) {
    GameObject anchorObject = FindAnchorGameObject(anchorName);
    // Transform.Find matches direct children by name, or a slash-separated path for deeper ones.
    Transform t = anchorObject.transform.Find(childName);
    if (t == null) {
      throw new System.Exception("Cannot find child object " + childName + " in anchor object " + anchorName);
    }
    return t.gameObject;
  }

  /// Find an object @c childName that's parented to @c anchorName.
  /// @param anchorName The root object that was anchored on startup.
  /// @param childName A child name of @c anchorName.
  /// @param T The type of the object to fetch.
  /// @return A component of the found anchor child.
  /// @throw If the child cannot be found, this will throw an exception.
  public static T FindObject<T>(string anchorName, string childName) {
    GameObject anchorObject = FindObject(anchorName, childName);
    return anchorObject.AssertComponent<T>();
  }
}
