/// <summary>
/// Pop tied to the bag item named by Init's first parameter; after hiding, Close either deletes
/// that item and destroys the pop, or tells the bag window to close it, depending on m_IsDelete.
/// </summary>
public class BagPopBase : PopBase
{
	public string m_BagItemName { get; protected set; }

	protected bool m_IsDelete;

	public override void Init(params string[] paramter)
	{
		if (paramter.Length != 0)
		{
			m_BagItemName = paramter[0];
		}
	}

	public override void Close()
	{
		base.Close();
		if (!string.IsNullOrEmpty(m_BagItemName))
		{
			if (m_IsDelete)
			{
				WindowManager.Instance.GetWindow<Window_Bag>(WindowName.Window_Bag).DeleteItem(m_BagItemName);
				MissionManager.Instance.DestroyBagPop(m_BagItemName);
			}
			else
			{
				WindowManager.Instance.GetWindow<Window_Bag>(WindowName.Window_Bag).CloseBagPop(m_BagItemName);
			}
		}
	}
}
