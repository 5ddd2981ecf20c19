using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The stack of paid slot tokens beside the machine: one Coin a token, the top one is inserted
/// first.
/// </summary>
public class CoinStacks : MonoBehaviour
{
    public Coin CoinPrefab;
    public float CoinHeight = 0.2f;
    public float AddCoinDelay = 0.1f;
    /// <summary>
    /// Tokens shown at most; more still count but stack no higher.
    /// </summary>
    public int MaxShownCoins = 50;

    private readonly List<Coin> _coins = new List<Coin>();
    private int _hiddenCoins;

    /// <summary>
    /// False while the free coin has to be spent first.
    /// </summary>
    public bool Usable { get; set; }

    public int Count
    {
        get { return _coins.Count + _hiddenCoins; }
    }

    public void SetStartingCoins(int amount)
    {
        foreach (var coin in _coins)
        {
            if (coin)
            {
                Destroy(coin.gameObject);
            }
        }
        _coins.Clear();
        _hiddenCoins = 0;
        for (var i = 0; i < amount; i++)
        {
            AddCoin();
        }
    }

    public IEnumerator AddCoins(int amount)
    {
        Debug.Log(string.Format("+{0} slot tokens", amount));
        for (var i = 0; i < amount; i++)
        {
            AddCoin();
            yield return new WaitForSeconds(AddCoinDelay);
        }
    }

    private void AddCoin()
    {
        if (_coins.Count >= MaxShownCoins)
        {
            _hiddenCoins++;
            return;
        }
        var coin = CoinPrefab != null ? Instantiate(CoinPrefab) : new GameObject("Coin").AddComponent<Coin>();
        coin.transform.parent = transform;
        coin.transform.localPosition = Vector3.up * CoinHeight * _coins.Count;
        coin.gameObject.SetActive(true);
        _coins.Add(coin);
    }

    public bool HasCoins()
    {
        return Usable && Count > 0;
    }

    public Coin GetTopCoin()
    {
        if (_coins.Count == 0 && _hiddenCoins > 0)
        {
            _hiddenCoins--;
            AddCoin();
        }
        return _coins.Count == 0 ? null : _coins[_coins.Count - 1];
    }

    public float GetTopCoinAnimationLength()
    {
        var coin = GetTopCoin();
        return coin == null ? 0f : coin.GetAnimationLength();
    }

    /// <summary>
    /// Removes a spent token and frees the machine's slot for the next one.
    /// </summary>
    public void DestroyCoin(Coin coin)
    {
        if (coin == null)
        {
            return;
        }
        _coins.Remove(coin);
        if (_hiddenCoins > 0)
        {
            _hiddenCoins--;
            AddCoin();
        }
        var slotMachine = SlotMachine.Instance;
        if (slotMachine != null && slotMachine.InsertedCoin == coin)
        {
            slotMachine.InsertedCoin = null;
        }
        Destroy(coin.gameObject);
    }
}
