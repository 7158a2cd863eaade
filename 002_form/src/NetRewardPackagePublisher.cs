/*
 * Publisher that only supplies its NAME and adds no events of its own.
 */
using UnityEngine;

public class NetRewardPackagePublisher : EventManager.Publisher
{
    public static string NAME = "NetRewardPackage";

    public override string Name
    {
        get
        {
            return NAME;
        }
    }
}
