/*
 * Item record extended with attack and defence values.
 */
using Gravity.ExcelSerializer;

//武器数据类型
public class Weapon : Item
{
    [DisplayName("攻击力")]
    [Comment("用于角色普通攻击")]
    public float attack;

    [DisplayName("防御力")]
    public float defence;
}
