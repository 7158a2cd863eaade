/// <summary>
/// Abstract lifecycle contract: initialize, start with data, per-frame update, GUI, dispose.
/// </summary>
public abstract class SystemModule
{
	public abstract bool Initialize();
	public abstract void Dispose();
	public abstract void Start(object startInfo);

	public abstract void Update();
	public abstract void OnGUI();

	protected SystemModule()
	{
	}
}
