/*
 * Shows a game's highscore list and the player's own total score, polling a shared Communication
 * request. RefreshLeaderboard sends the request and shows a loading indicator. Update waits until
 * the request is done and at least 2 seconds have passed, then shows the list or an error and
 * rebuilds the rows. After each result a coroutine triggers the next refresh 60 seconds later.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


public class LeaderboardState : MonoBehaviour
{
    public GameObject sendScoreButton;
    public UIScrollList list;
    public GameObject loading;
    public GameObject connectionError;
    public GameObject leaderboardBar;
    public GameObject threeDots;
    public PrizeState prizeState;
    
    public UIButton yourScoreFrame;
    public SpriteText yourScoreText;
    
    private bool refreshing = false;
    private float nextScreenRefresh;
    private const float MARGIN = 15f;
    private static LeaderboardState instance;
    
    public static LeaderboardState Instance
    {
        get 
        {
            if (instance == null)
            {
                // Lazily found by GameObject name; OnDestroy clears the cache so a later scene
                // looks it up again.
                instance = GameObject.Find("LeaderboardState").GetComponent<LeaderboardState>();
            }
            return instance;
        }
    }
    
    public void OnDestroy()
    {
        instance = null;
    }
    
    public void RefreshLeaderboard()
    {
        // Requests 20 entries for the current game and user.
        Communication.Instance.GetHighscore(GameStateBase.GetGameID(), "-1", 20, Session.GetUserID());
        refreshing = true;
        list.transform.gameObject.SetActive(false);
        connectionError.gameObject.SetActive(false);
        loading.SetActive(true);
        // Loading stays visible for at least 2 seconds, even if the reply comes sooner.
        nextScreenRefresh = Time.time + 2;
    }
  
    void Start()
    {   
        int totalScore = GameStateBase.GetTotalScore();
        int lastDigitsOfScore = totalScore % 10;
        int lastTwoDigitsOfScore = totalScore % 100;
        // Three plural forms: exactly 1 uses "point1"; a last digit of 2–4, outside 12–14, uses
        // "points2to4"; anything else uses "points5orMore". So 22 takes points2to4, while 12 and
        // 25 take points5orMore.
        yourScoreText.Text = MenuState.jsonParamsRoot.GetString("yourScore") + "\n" +
                    totalScore + " " + ((totalScore==1)?MenuState.jsonParamsRoot.GetString("point1"):((lastDigitsOfScore>=2 && lastDigitsOfScore <= 4 && !(10<=lastTwoDigitsOfScore && lastTwoDigitsOfScore<=14))?MenuState.jsonParamsRoot.GetString("points2to4"):MenuState.jsonParamsRoot.GetString("points5orMore")));
        
        yourScoreFrame.SetColor(MenuState.GetColor(MenuState.jsonParamsRoot.GetObject("menu").GetObject("panesColor")));
	}
	
	private void UpdateList(Communication.HighscoresData data)
	{
		// Old rows are cleared before each rebuild.
		list.ClearList(true);
		
		int lastItemPlayerRank = 0;
		int scrollToRank = -1;
		
			foreach (Communication.HighscoreRecord record in data.records)
			{
				UIListItemContainer item = list.CreateItem(leaderboardBar);
				LeaderboardBar bar = item.GetComponent<LeaderboardBar>();
				bar.playerText.Text = string.Empty + record.rank + ". " + record.nick;
				bar.scoreText.Text = record.points.ToString() + " " + MenuState.jsonParamsRoot.GetString("points5orMore");
			
				if ((data.playerRecord != null) && (record.rank == data.playerRecord.rank))
				{
					bar.label.SetColor(new Color(1f,0.9f,0f,1f));
					bar.label.GetComponent<BarColorizer>().ignore = true;
					// scrollToRank becomes the player's zero-based row index unless they are among
					// the last rows. With 20 records, rank 10 scrolls to item 9, rank 18 keeps -1
					// (scroll to the end), and rank 2 gets -2 (scroll to the start).
					if (record.rank < (data.records.Count - 3))
					{
						scrollToRank = record.rank-1;
					}
					if (record.rank < 4)
					{
						scrollToRank = -2;
					}
				}
				
				lastItemPlayerRank = record.rank;
			}
		
		// A player ranked below the returned records is appended last. A "…" row is inserted first
		// unless their rank follows the last record directly.
		if ((data.playerRecord != null) && (data.playerRecord.rank > lastItemPlayerRank))
		{
			if (lastItemPlayerRank != (data.playerRecord.rank - 1))
			{
				list.CreateItem(threeDots);
			}
			
			UIListItemContainer item = list.CreateItem(leaderboardBar);
			LeaderboardBar bar = item.GetComponent<LeaderboardBar>();
			bar.playerText.Text = string.Empty + data.playerRecord.rank + ". " + data.playerRecord.nick;
			bar.scoreText.Text = data.playerRecord.points.ToString() + " " + MenuState.jsonParamsRoot.GetString("points5orMore");
			bar.label.SetColor(new Color(1f,0.9f,0f,1f));
			bar.label.GetComponent<BarColorizer>().ignore = true;
		}
		
		list.UpdateCamera();
		list.RepositionItems();
		
		// -2 and a missing player record scroll to position 0, -1 scrolls to position 1, and any
		// other value scrolls to that item.
		if ((data.playerRecord == null) || (scrollToRank == -2))
		{
			list.ScrollListTo(0);
		}
		else if(scrollToRank == -1)
		{
			list.ScrollListTo(1);
		}
		else
		{
			list.ScrollToItem(scrollToRank, 0);
		}
	}
	
	IEnumerator RefreshAfterSeconds(float seconds)
	{
		float endTime = Time.time + seconds;
		
		// Ends early if another refresh has already started, so a refresh is never issued twice.
		while((Time.time<endTime)&&(!refreshing))
		{
			yield return new WaitForEndOfFrame();
		}
		
		if(!refreshing)
		{
			RefreshLeaderboard();
		}
	}
	
	void Update()
	{
        if (Communication.Instance.GetGetHighscoreState() == Communication.RequestState.DONE)
        {
            if(refreshing && Time.time>=nextScreenRefresh)
            {
                // Clearing refreshing first keeps this block from running again on the next
                // frames.
                refreshing = false;
                if (Communication.Instance.GetHighscoresData().response != Communication.HighscoreResponse.OK)
                {
                    list.transform.gameObject.SetActive(false);
                    connectionError.SetActive(true);
                    loading.SetActive(false);
                }
                else
                {
                    list.transform.gameObject.SetActive(true);
                    connectionError.SetActive(false);
                    loading.SetActive(false);
                }
                
                StartCoroutine(RefreshAfterSeconds(60f));
                // The list is rebuilt even after a failed response, while it is hidden behind the
                // error object.
                UpdateList(Communication.Instance.GetHighscoresData());
            }
        }
	}
}
