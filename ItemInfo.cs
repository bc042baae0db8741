/// <summary>
/// 物品：一种物品与数量
/// </summary>
public class ItemInfo
{
    public ItemBase itemBase;
    public int count;

    /// <summary>
    /// 物品名（图标为"Icon/Item@" + name）
    /// </summary>
    public string name { get { return itemBase.name; } }

    public ItemInfo(ItemBase itemBase, int count)
    {
        this.itemBase = itemBase;
        this.count = count;
    }
}
