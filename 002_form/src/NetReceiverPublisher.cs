/*
 * Publisher named by NAME whose one method raises the SERVER_ALLOW_PUT_TO_OSS event with
 * operateId, bucketName and bucketKey.
 */
using UnityEngine;

public class NetReceiverPublisher : EventManager.Publisher
{
    public static string NAME = "NetReceiver";
    public static string SERVER_ALLOW_PUT_TO_OSS = "ServerAllowPutToOss";

    public override string Name
    {
        get
        {
            return NAME;
        }
    }
    public void NotifySaveScordToOss(int operateId, string bucketName, string bucketKey)
    {
        // Listeners get the three values as an object array in this order.
        Notify(SERVER_ALLOW_PUT_TO_OSS, new object[] { operateId, bucketName, bucketKey });
    }
}
