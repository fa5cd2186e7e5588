/*
 * Stores an object configuration plus row, lane and jump integers on a data component.
 */
using UnityEngine;
using ZenvaVio;

public class CoinIndex : DataComponent
{
    public ObjectConfiguration m_config;
    public int m_row;
    public int m_lane;
    public int m_jumpIndex;
    public int m_jumpLoc;
}
