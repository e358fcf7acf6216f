/*
 * Provides one reward adapter for each reward type, each wrapping a Data preference. Reading
 * through an adapter returns the stored amount. Writing passes the difference to TopUI's gift
 * display and does not store anything here. The component is found in the scene, or created on a
 * new GameObject when none exists, and every adapter is built on first access and then reused.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class QuestsRecompenses : MonoBehaviour
{
    static QuestsRecompenses _I=null;
    public static QuestsRecompenses I
    {
        get
        {
            // Unity's overloaded null check also treats a destroyed instance as null, so a
            // destroyed singleton is looked up or recreated again.
            if(_I==null) _I=FindObjectOfType<QuestsRecompenses>();
            if(_I==null) _I=new GameObject().AddComponent<QuestsRecompenses>();
            return _I;
        }
    }
    public IPlayerPreferenceArrayInt Coins
    {
        get
        {
            // Each property below builds its adapter on first access, which needs Data.I at that
            // moment, and returns the same instance afterwards. The constructor overload used
            // depends on the type of the wrapped preference.
            if(_recompenseCoins==null) _recompenseCoins=new Recompense(RouletteShop.ItemType.Coins,Data.I.pref_coins);
            return _recompenseCoins;
        }
    }
    public IPlayerPreferenceArrayInt Avatar
    {
        get
        {
            if(_recompenseAvatar==null) _recompenseAvatar=new Recompense(RouletteShop.ItemType.Avatar, Data.I.pref_avatars);
            return _recompenseAvatar;
        }
    }
    public IPlayerPreferenceArrayInt Crystals
    {
        get
        {
            if(_recompenseCrystals==null) _recompenseCrystals=new Recompense(RouletteShop.ItemType.Crystals,Data.I.pref_crystals);
            return _recompenseCrystals;
        }
    }
    public IPlayerPreferenceArrayInt Exp
    {
        get
        {
            if(_recompenseExp==null) _recompenseExp=new Recompense(RouletteShop.ItemType.Exp,Data.I.pref_playerExp);
            return _recompenseExp;
        }
    }
    public IPlayerPreferenceArrayInt Ship
    {
        get
        {
            if(_recompenseShip==null) _recompenseShip=new Recompense(RouletteShop.ItemType.Ship,Data.I.pref_nbShip);
            return _recompenseShip;
        }
    }
    public IPlayerPreferenceArrayInt ActivWeapon
    {
        get
        {
            if(_recompenseActivWeapon==null) _recompenseActivWeapon=new Recompense(RouletteShop.ItemType.ActivWeapon,Data.I.pref_nbActif);
            return _recompenseActivWeapon;
        }
    }

    public IPlayerPreferenceArrayInt Token
    {
        get
        {
            if(_recompenseToken==null) _recompenseToken=new Recompense(RouletteShop.ItemType.Token,Data.I.pref_nbFreeShop);
            return _recompenseToken;
        }
    }
    public IPlayerPreferenceArrayInt Consommable
    {
        get
        {
            if(_recompenseConso==null) _recompenseConso=new Recompense(RouletteShop.ItemType.Consommable,Data.I.pref_consommables);
            return _recompenseConso;
        }
    }
    Recompense _recompenseCoins;
    Recompense _recompenseAvatar;
    Recompense _recompenseCrystals;
    Recompense _recompenseExp;
    Recompense _recompenseShip;
    Recompense _recompenseActivWeapon;
    Recompense _recompenseToken;
    Recompense _recompenseConso;
    /// <summary>
    /// Exactly one of _intval and _intarray is set, depending on which constructor was used.
    /// </summary>
    public class Recompense : IPlayerPreferenceArrayInt
    {
        public RouletteShop.ItemType _ty;
        IObservable<int> _intval;
        IPlayerPreferenceArrayInt _intarray;
        public Recompense(RouletteShop.ItemType ty, IObservable<int> intval)
        {
            _ty=ty;
            _intval=intval;
        }
        public Recompense(RouletteShop.ItemType ty, IPlayerPreferenceArrayInt intarray)
        {
            _ty=ty;
            _intarray=intarray;
        }
        public event Action<int, int> onchange
        {
            add{}
            remove{}
        }
        public int this[int _ID]
        {
            get
            {
                // Array preferences are indexed by _ID; for a single-value preference, _ID is
                // ignored.
                if(_intarray!=null) return _intarray[_ID];
                return _intval.Get();
            }
            set
            {
                // The setter computes the difference from the current amount. For example, current
                // 100 set to 150 calls DisplayAndGive with 50, and a lower value gives a negative
                // amount.
                int qte= value-this[_ID];

                TopUI.I.giftsParam.DisplayAndGive(_ty, _ID, qte);
            }
        }

        public void addOnChange(Action a)
        {
        }
    }    
}
