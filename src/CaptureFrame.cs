/*
 * Defines an empty OnPreRender callback, so it changes no rendering.
 */
using PathologicalGames;
using UnityEngine;

public class CaptureFrame : MonoBehaviour
{
    private void OnPreRender()
    {
    }
}
