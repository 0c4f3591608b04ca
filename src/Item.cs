/*
 * Base data record holding an integer id and a name.
 */
using Gravity.ExcelSerializer;

//道具数据类型
public class Item
{
    public int id;

    [DisplayName("名字")]
    public string name;
}
