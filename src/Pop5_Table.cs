/*
 * Holds scene references to hand transforms and a rag transform; the constructor is empty.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class Pop5_Table : PopBase
{
    public RectTransform[] m_HandTrans;
    public RectTransform m_RagTrans;

    public Pop5_Table()
    {
      
    }
}
