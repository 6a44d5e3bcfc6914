/// <summary>
/// Bag pop guarded by a lock whose open state is stored under m_OpreationName; Init picks OpenInit
/// or CloseInit from that flag, LockOpen saves it, and Close marks the pop for deletion when every
/// item data has m_Value 1.
/// </summary>
public class LockBase : BagPopBase
{
	public string m_OpreationName;

	public ItemData[] m_ItemDatas;

	internal bool m_LockOpen;

	public override void Init(params string[] itemName)
	{
		base.Init(itemName);
		for (int i = 0; i < m_ItemDatas.Length; i++)
		{
			m_ItemDatas[i].Init();
		}
		m_LockOpen = GameDataManager.Instance.GetOpreationData(m_OpreationName);
		if (m_LockOpen)
		{
			OpenInit();
		}
		else
		{
			CloseInit();
		}
	}

	public override void Close()
	{
		// Must run before base.Close, which reads m_IsDelete.
		ChargeDelete();
		base.Close();
	}

	protected virtual void OpenInit()
	{
	}

	protected virtual void CloseInit()
	{
	}

	protected virtual void LockOpen()
	{
		GameDataManager.Instance.SaveOperationData(m_OpreationName);
		m_LockOpen = true;
	}

	public override void MakeLockOpen()
	{
		LockOpen();
	}

	public virtual void ChargeDelete()
	{
		for (int i = 0; i < m_ItemDatas.Length; i++)
		{
			if (m_ItemDatas[i].m_Value != 1)
			{
				return;
			}
		}
		m_IsDelete = true;
	}
}
