/*
 * Counts unread news and publishes each batch through OnProcessNews. Start subscribes to every
 * server response. Any response that carries news goes through ProcessNews as received while
 * playing, so all of its items are counted and then marked read at once. UnreadNewsCount keeps
 * accumulating across calls until MarkAllNewsAsRead resets it.
 */
using System;
using PirateKings.Framework.DataTypes;
using Assets.Scripts.Web_Service.ServerObjects.Responses;
using MideRel;
using MideRel.Extensions;
using UnityEngine;

public class NewsManager : JellySingleton<NewsManager, NewsManager>
{
    private const float NEWS_ON_LOGIN_THRESHOLD_SECONDS = 5f;

    public event Action<INewsItem[], int /* news count */, bool /* wasReceivedOnALoadedPage */, double /* seconds since last news read*/> OnProcessNews;

    public int UnreadNewsCount { get; private set; }

    public override void Init()
    {
    }

    public void Start()
    {
        MideRel.JellyServiceLocator.CkmClient.OnServerResponse += OnServerResponse;
    }

    public void MarkAllNewsAsRead()
    {
        SaveManager.SetLastReadNewsDateTime();
        UnreadNewsCount = 0;
    }

    public DateTime GetLastNewsDateTime()
    {
        return SaveManager.GetLastReadNews();
    }

    public double GetSecondsSinceLastNewsRead()
    {
        return (DateTime.Now - GetLastNewsDateTime()).TotalSeconds;
    }

    /// <summary>
    /// Unity's overloaded bool on this and gameObject is false once the object is destroyed, so
    /// responses arriving after teardown are dropped.
    /// </summary>
    private void OnServerResponse(BaseServerResponse baseServerResponse)
    {
        //prevents NRE on app close when pressing the home button
        if (!this || !gameObject)
        {
            return;
        }

        var news = baseServerResponse.News;
        if (news == null || news.Length == 0)
        {
            return;
        }

        ProcessNews(news, true);
    }

    public void ProcessNews(INewsItem[] news, bool receivedWhilePlaying = false)
    {
        if (news == null)
        {
            JellyServiceLocator.GameplayEventBus.ReportNewsAmountChanged(0);
            return;
        }

        var newsThisLogin = 0;

        //Order by date desc, we want the first iteration to be the latest news
        var sortedNews = new INewsItem[news.Length];
        news.CopyTo(sortedNews, 0);
        Array.Sort(sortedNews); //INewsItem implements IComparable
        var secondsSinceLastRead = GetSecondsSinceLastNewsRead();
        foreach (var newsItem in sortedNews)
        {
            // An item counts only if it was posted more than five seconds after the last read.
            // With the last read 100 s ago, an item 50 s old gives 100 <= 55, which is false, so
            // it counts. An item 200 s old gives 100 <= 205 and does not count.
            var newsIsNew = secondsSinceLastRead <= (newsItem.SecondsAgo + NEWS_ON_LOGIN_THRESHOLD_SECONDS);

            var showNewsChanged = receivedWhilePlaying || !newsIsNew;
            if (showNewsChanged)
            {
                newsThisLogin++;
                UnreadNewsCount++;
            }
        }

        // Marking read happens before the event fires, but subscribers still get the
        // seconds-since-read value computed before the mark.
        if (receivedWhilePlaying)
        {
            MarkAllNewsAsRead();
        }

        if (OnProcessNews != null)
        {
            OnProcessNews(sortedNews, newsThisLogin, receivedWhilePlaying, secondsSinceLastRead);
        }
    }

    protected override void OnDestroy()
    {
        OnProcessNews = null;
    }
}
