/*
 * Small contracts shared by skills: value and duration setters, early cancellation, and returning
 * bullets to a pool.
 */
using Gravity.DravoRo;
using UnityEngine;

public interface IParaModifiable
{
	void ModifyValue(float newValue);
	void ModifyDuration(float newDuration);
}

public interface ICancelableSkill
{
	void CancelSkill();
}

public interface IBulletContainer
{
	void RecycleBullet(GameObject instance, GameObject prefab);
}
