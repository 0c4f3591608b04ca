/*
 * Recyclable object contract: activate, deactivate, and expose the underlying GameObject.
 */
using UnityEngine;

public interface IRecyclableInstance
{
    void ActiveInstance();

    void DeActiveInstance();

    GameObject GameObject { get; }
}
