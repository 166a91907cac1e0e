/// <summary>
/// Marks a prefab component that supplies an exchangeable part of a car, such as WheelMesh for the
/// wheels.
/// </summary>
public interface IPrefabRecipe
{
}
