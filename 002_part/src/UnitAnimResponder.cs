/*
 * Passes attack animation events, with their effect prefab, to the parent unit.
 */
using UnityEngine;

public class UnitAnimResponder : AnimEventInstantiate
{
    public UnitBase m_ParentUnit;

	private void AnimAttack(GameObject fxPrefab)
	{
		m_ParentUnit.AttackCallback(fxPrefab);
	}
}
