/*
 * Removes its GameObject destroyTime seconds after Start runs, defaulting to five seconds.
 */
using System;
using UnityEngine;

[Serializable]
public partial class destroyThisTimed: MonoBehaviour
{
    public float destroyTime;
    public destroyThisTimed() { destroyTime = 5; }
    /// <summary>
    /// Destroy with a delay schedules removal instead of removing the object immediately.
    /// </summary>
    public virtual void Start() { Destroy(base.gameObject, destroyTime); }
    public virtual void Update() { }
    public virtual void Main() { }
}
