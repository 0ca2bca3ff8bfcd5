/*
 * Immediate-mode test panel that drives a Communication instance and the static Session. Four
 * columns let a tester register, log in or out, send scores, and fetch highscores, player
 * messages, prize usage and prizes. Each column also shows the state and response of its requests.
 * Text-field values are kept in the fields between OnGUI calls. Each column lays out its controls
 * by starting y at 25 and moving down in 30-pixel steps.
 */
using UnityEngine;

public class CommunicationTester : MonoBehaviour
{
	public Communication communication;
	public Texture2D texture;

	private string username = "test";
	private string password = "test";
	private string mail = "test@test.pl";

	private string level = "100";
	private string points = "12345600";
	/// <summary>
	/// gameId is filled from GameStateBase.GetGameID() when the component is constructed, and can
	/// then be edited in the Game Id field.
	/// </summary>
	private string gameId = GameStateBase.GetGameID();

	void Start ()
	{

	}

	void Update ()
	{
	
	}

	void OnGUI(){
		int x = 25;
		int y = 25;

		// The registration form is hidden while a register request is PENDING and once the session
		// is logged in; the logged-in branch then shows the login name and a Logout button.
		if(communication.GetRegisterState() != Communication.RequestState.PENDING && !Session.IsLoggedIn()){
			GUI.Label( new Rect(x, y, 100, 30), "Username:");
			y+=30;
			username = GUI.TextField( new Rect(x, y, 100, 30), username);
			y+=30;

			GUI.Label( new Rect(x, y, 100, 30), "Email:");
			y+=30;
			mail = GUI.TextField( new Rect(x, y, 100, 30), mail);
			y+=30;

			GUI.Label( new Rect(x, y, 100, 30), "Password:");
			y+=30;
			password = GUI.TextField( new Rect(x, y, 100, 30), password);
			y+=30;

			y+=10;
			// After three label/field pairs, y is 25 + 6*30 + 10 = 215, where the Register button
			// is drawn.
			if(GUI.Button( new Rect(x, y, 100, 30), "Register")){
				communication.Register(username, mail, password);
			}
		} else if(Session.IsLoggedIn()){
			GUI.Label( new Rect(x, y, 200, 30), "Zalogowany jako:");
			y+=30;
			GUI.Label( new Rect(x, y, 100, 30), Session.GetLogin());
			y+=30;
			if(GUI.Button( new Rect(x, y, 100, 30), "Logout")){
				Session.Logout();
			}
		}

		// The status rows start below whichever form was drawn. If neither form was drawn (request
		// pending, not logged in), they start at 25 + 40 = 65.
		y+=30;
		y+=10;
		GUI.Label( new Rect(x, y, 200, 30), "status:"+communication.GetRegisterState());
		y+=30;
		GUI.Label( new Rect(x, y, 200, 60), "response:"+communication.GetRegisterResponse());
		y+=30;

		if(!Session.IsLoggedIn()){
			GUI.Label( new Rect(x, y, 200, 30), "====================");
			y+=30;
			
			GUI.Label( new Rect(x, y, 100, 30), "Email:");
			y+=30;
			// These fields are bound to the same mail and password fields as the registration
			// form, so typing in either form changes both.
			mail = GUI.TextField( new Rect(x, y, 100, 30), mail);
			y+=30;
			
			GUI.Label( new Rect(x, y, 100, 30), "Password:");
			y+=30;
			password = GUI.TextField( new Rect(x, y, 100, 30), password);
			y+=30;
			
			if(GUI.Button( new Rect(x, y, 100, 30), "Login")){
				// Login receives the password passed through MD5Wrapper.Md5Sum, while Register
				// above receives the text as typed.
				Session.Login(mail, MD5Wrapper.Md5Sum(password), 0);
			}
		}

		/******************************/

		x = 200;
		y = 25;

		GUI.Label( new Rect(x, y, 100, 30), "Level:");
		y+=30;
		level = GUI.TextField( new Rect(x, y, 100, 30), level);
		y+=30;
		
		GUI.Label( new Rect(x, y, 100, 30), "Points:");
		y+=30;
		points = GUI.TextField( new Rect(x, y, 100, 30), points);
		y+=30;
		
		GUI.Label( new Rect(x, y, 100, 30), "Game Id:");
		y+=30;
		gameId = GUI.TextField( new Rect(x, y, 100, 30), gameId);
		y+=30;

		y+=10;
		if(GUI.Button( new Rect(x, y, 100, 30), "Send Score")){
			// int.Parse throws FormatException if Level or Points holds non-numeric text, and then
			// no score request is sent.
			communication.SendScore(gameId, int.Parse(level), int.Parse(points));
		}
		y+=30;

		y+=10;
		GUI.Label( new Rect(x, y, 200, 30), "status:"+communication.GetSendScoreState());
		y+=30;
		GUI.Label( new Rect(x, y, 200, 30), "response:"+communication.GetSendScoreResponse());
		y+=40;

		if(GUI.Button( new Rect(x, y, 200, 30), "Get Highscore")){
			communication.GetHighscore(gameId, level, 3, Session.GetUserID());
		}
		y+=40;
		GUI.Label( new Rect(x, y, 200, 30), "status:"+communication.GetGetHighscoreState());
		y+=30;
		// Records are listed only once the highscore request is DONE. playerRecord may be null,
		// and then its row is skipped.
		if(communication.GetGetHighscoreState() == Communication.RequestState.DONE){
			foreach(Communication.HighscoreRecord hr in communication.GetHighscoresData().records){
				GUI.Label( new Rect(x, y, 200, 30), ""+hr.rank+")"+"pts: "+hr.points+", login: "+hr.nick);
				y+=30;
			}
			y+=20;
			Communication.HighscoreRecord hr_p = communication.GetHighscoresData().playerRecord;
			if(hr_p != null) GUI.Label( new Rect(x, y, 200, 30), "**"+hr_p.rank+")"+"pts: "+hr_p.points+", login: "+hr_p.nick+"**");
			y+=30;
		}

		/******************************/
		
		x = 400;
		y = 25;


		if(GUI.Button( new Rect(x, y, 200, 30), "Get Messages")){
			communication.GetPlayerMessages(gameId);
		}
		y+=40;
		GUI.Label( new Rect(x, y, 200, 30), "status:"+communication.GetPlayerMessagesState());
		y+=30;
		// The response text is shown whatever the request state, while the message rows appear
		// only when DONE.
		GUI.Label( new Rect(x, y, 200, 30), "response:"+communication.GetPlayerMessagesData().response);
		y+=30;
		if(communication.GetPlayerMessagesState() == Communication.RequestState.DONE){
			foreach(Communication.PlayerMessageRecord pm_r in communication.GetPlayerMessagesData().messages){
				GUI.Label( new Rect(x, y, 200, 1000), "["+pm_r.date+"] "+pm_r.message);
				y+=30;
			}
		}

		/******************************/

		x = 600;
		y = 25;
		if(GUI.Button( new Rect(x, y, 200, 30), "Get Price Usage")){
			communication.GetPrizeUsage(gameId);
		}
		y+=40;
		GUI.Label( new Rect(x, y, 200, 30), "status:"+communication.GetPrizeUsageState());
		y+=30;
		// Prize usage is shown as response followed by used/total; for example, 2 used of 5 gives
		// "== 2/5".
		Communication.PrizeUsageData pud_r = communication.GetPrizeUsageData();
		GUI.Label( new Rect(x, y, 200, 30), "response:"+pud_r.response+" == "+pud_r.used+"/"+pud_r.total);
		y+=30;

		if(GUI.Button( new Rect(x, y, 200, 30), "Get Price")){
			communication.GetPrize(gameId);
		}
		y+=40;
		GUI.Label( new Rect(x, y, 200, 30), "status:"+communication.GetGetPrizeState());
		y+=30;
		Communication.GetPrizeData gp_r = communication.GetGetPrizeData();
		GUI.Label( new Rect(x, y, 200, 300), "response:"+gp_r.response+"\nname:"+gp_r.name+"\nurl"+gp_r.url+"\ncode"+gp_r.code);
		y+=30;

	}
}
