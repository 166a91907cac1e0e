/*
 * Per-car tuning data stored as an asset: rigidbody mass and drag, crash audio, damage indicator
 * placement, player settings, spawn and damage factors, engine volume, size, speed and centre of
 * mass.
 */
using System;
using EasyEditor;
using UnityEngine;

public class CarInfo : ScriptableObject
{
    /// <summary>
    /// Serializable, so Unity stores it inline in the asset and edits it as a nested block.
    /// </summary>
    [Serializable]
    public class BodyProperties
    {
        public float mass;
        public float drag;
        public float angularDrag;
    }

    /// <summary>
    /// The attribute groups these fields under a named heading in the inspector.
    /// </summary>
    [Inspector(group = "Basic Settings")]
    public BodyProperties bodyProperties;
    public string crashAudioId;

    public string carType;
    public string actualCarType;

    public Vector3 damageIndicatorOffset;

    [Inspector(group = "Player Settings")]
    public bool playerControllable;
    public float speedGainPerMinute;

    public float carSpawnFact = 1.0f;
    public float carDamageFact = 1.0f;

    public float maxEngineVolume = 1.0f;
    public float length = 5.0f;
    public float speed = 10.0f;

    public bool overwriteCenterOfMass = true;
    public Vector3 centerOfMass = new Vector3(0, 1, 0);

    public float maxSpeed = 100.0f;

    public float damageMultiplicatorPosFact = 0.0001f;
}
