/// <summary>
/// Settings that apply while the game runs. A scene may carry one to set them; otherwise one is made
/// with the defaults when first asked for.
/// </summary>
public class RuntimeGlobals : SingletonObject<RuntimeGlobals>
{
	/// <summary>
	/// Whether world tile clusters are static-batched at runtime too (in the editor they always are).
	/// </summary>
	public bool staticBackground;
}
