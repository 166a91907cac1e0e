/*
 * Field attribute, applied at most once per field, that carries one PlayerValue.SyncStrategy, set
 * at construction and read-only afterwards.
 */
using System;

[Serializable]
[AttributeUsage(AttributeTargets.Field, AllowMultiple = false)]
public class SyncStrategyAttribute : Attribute
{
    public SyncStrategyAttribute(PlayerValue.SyncStrategy strategy)
    {
        this.strategy = strategy;
    }

    public PlayerValue.SyncStrategy strategy { get; private set; }
}
