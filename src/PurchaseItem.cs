/*
 * Declares an empty component and a serializable sprite array holder.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class PurchaseItem : MonoBehaviour
{
    
}


[Serializable]
public class RainInfo
{
    public Sprite[] m_RainSprites;
}
