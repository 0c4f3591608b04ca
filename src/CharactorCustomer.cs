/*
 * Holds inspector-assigned attachment transforms on a character for weapons, pets, worn items and
 * effects, plus a missile object and one weapon-skill flag, with no behaviour of its own.
 */
using UnityEngine;
using Gravity.DravoRo;

public class CharactorCustomer : MonoBehaviour
{
    public Transform weaponPoint;
    public Transform leftPetPoint;
    public Transform rightPetPoint;
    public GameObject missile;
    public Transform leftHandWeaponPoint;
    public Transform rightHandWeaponPoint;
    public Transform headAttachPoint;
    public Transform backpackPoint;
    public Transform hatAttackPoint;
    public Transform shadowNode;
    public Transform[] boostFxAttachPoints;
    public bool weaponSkillContinous = true;
}
