 /*
  * Keeps one currency balance in ObscuredPrefs under the key CURRENCY_NAME and saves every write
  * at once. Credits raise both events, while debits raise only onBalanceChanged.
  */
 using System;
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

public abstract class CurrencyManagerBase : MonoBehaviour
{
    public string CURRENCY_NAME = "tokens";

    public int DEFAULT_CURRENCY_AMOUNT = 50;

    public Action onBalanceChanged;
    public Action<int> onBalanceIncreased;

    public void Initialize(string currencyName = "tokens")
    {
        CURRENCY_NAME = currencyName;
    }

    public int GetBalance()
    {
        // -1 marks a missing key, so the balance is then seeded with DEFAULT_CURRENCY_AMOUNT and
        // saved. A stored -1 is treated the same way.
        var val = ObscuredPrefs.GetInt(CURRENCY_NAME, -1);

        if (val == -1)
        {
            SetBalance(DEFAULT_CURRENCY_AMOUNT);
            val = DEFAULT_CURRENCY_AMOUNT;
        }

        return val;
    }

    public void SetBalance(int value)
    {
        ObscuredPrefs.SetInt(CURRENCY_NAME, value);
        ObscuredPrefs.Save();
    }

    public void CreditBalance(int value)
    {
        int balance = GetBalance();
        SetBalance(balance + value);
        if (onBalanceChanged != null)
            onBalanceChanged();
        if (onBalanceIncreased != null)
            onBalanceIncreased(value);
    }

    public bool DebitBalance(int value)
    {
        int balance = GetBalance();

        // Insufficient funds leave the balance unchanged and raise no event. For example, a debit
        // of 50 on a balance of 30 returns false and the balance stays 30.
        if (balance < value)
            return false;

        SetBalance(balance - value);

        if (onBalanceChanged != null)
            onBalanceChanged();

        return true;
    }

    public bool IsBalanceZero()
    {
        return GetBalance() == 0;
    }
}
