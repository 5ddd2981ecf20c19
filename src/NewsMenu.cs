/*
 * Keeps a newest-first list of news items that NewsManager sends and shows it in the top menu.
 * Start subscribes to OnProcessNews and OnDestroy unsubscribes, so the list only grows while this
 * singleton is alive. Each batch is walked from back to front and every item is inserted at index
 * 0. Show marks all news as read, reports a news count of zero, logs each item through Describe
 * and then hands the content object to TopMenu.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The news list in the top menu: who attacked or raided the player, newest first.
/// </summary>
public class NewsMenu : JellySingleton<NewsMenu, NewsMenu>, ITopMenuContentLegacy
{
    public GameObject Content;

    /// <summary>
    /// Index 0 holds the newest item. Duplicates are found with Contains, so the items' own
    /// equality decides what counts as the same item.
    /// </summary>
    private readonly List<INewsItem> _news = new List<INewsItem>();

    public bool IsOpen { get; private set; }

    private void Start()
    {
        NewsManager.Instance.OnProcessNews += OnProcessNews;
    }

    protected override void OnDestroy()
    {
        // Skips unsubscribing when NewsManager has no instance left at the time this object is
        // destroyed.
        if (NewsManager.Instance != null)
        {
            NewsManager.Instance.OnProcessNews -= OnProcessNews;
        }
        base.OnDestroy();
    }

    private void OnProcessNews(INewsItem[] news, int newCount, bool receivedWhilePlaying, double secondsSinceLastRead)
    {
        // The newest items go first; items already listed (the same item sent again) are kept once.
        for (int i = news.Length - 1; i >= 0; i--)
        {
            if (news[i] != null && !_news.Contains(news[i]))
            {
                // A batch [a, b, c] is inserted as c, then b, then a, each at index 0, which
                // leaves a, b, c in front of the older items, so the batch keeps its own order.
                _news.Insert(0, news[i]);
            }
        }
    }

    public IEnumerator Show()
    {
        IsOpen = true;
        NewsManager.Instance.MarkAllNewsAsRead();
        // Reports zero right after everything is marked read, so listeners on the event bus can
        // clear any news count they show.
        MideRel.JellyServiceLocator.GameplayEventBus.ReportNewsAmountChanged(0);
        for (int i = 0; i < _news.Count; i++)
        {
            Debugger.Log("News " + i + ": " + Describe(_news[i]));
        }
        // Falls back to this object when Content is not set, and the coroutine finishes only when
        // TopMenu.Show finishes.
        yield return StartCoroutine(TopMenu.Instance.Show(this, Content != null ? Content : gameObject, true, "News"));
    }

    public void Hide()
    {
        IsOpen = false;
    }

    public void Reset()
    {
        IsOpen = false;
    }

    public static string Describe(INewsItem item)
    {
        // A null ByWhom reads as "Someone", a null AttackData gives the shorter attack sentence,
        // and a null StealData shows "0" coins. N0 adds group separators, so 12345 reads "12,345"
        // under an English culture.
        string who = item.ByWhom != null ? item.ByWhom.Name : "Someone";
        switch (item.Type)
        {
            case NewsType.Attack:
                return item.AttackData != null
                    ? who + " attacked your " + item.AttackData.AttackedItem + " (" + item.AttackData.Result + ")"
                    : who + " attacked you";
            case NewsType.Steal:
                return who + " raided " + (item.StealData != null ? item.StealData.StolenAmount.ToString("N0") : "0") + " coins";
            default:
                return who + ": " + item.Type;
        }
    }
}
