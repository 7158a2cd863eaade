using UnityEngine;

/// <summary>
/// Serves the config tables (ConfigBase) on the "GlobalScripts" object, each loaded once by its
/// type name through SystemConfig.
/// </summary>
public class DataTableManager : MonoBehaviour
{
    private readonly SystemConfig _systemConfig = new SystemConfig();

    public T GetConfig<T>() where T : ConfigBase
    {
        return _systemConfig.GetConfig<T>();
    }
}
