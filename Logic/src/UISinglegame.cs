/*
 * Runs a single-player five-in-a-row game on a 15 by 15 board against a simple computer opponent.
 * Cells are indexed 0 to 224 as row * 15 + column; Chessboard holds 0 for empty, 1 for white and 2
 * for black, and Save_Piece records cell indices in move order. A player's first click zooms and
 * centres the board, and a second click on an empty cell places a stone through Down_Piece, which
 * records it and calls Judge. OnInvoke then unzooms and schedules AI a second later, and a win
 * makes Update restart through InitGame.
 */
using UnityEngine;
using System;

public class UISinglegame : MonoBehaviour
{
	/// <summary>
	/// Stones placed so far; its parity picks the next colour in Down_Piece, and it indexes the
	/// next free slot of Save_Piece.
	/// </summary>
	int piece_count ;
	int piece_gross = 225;
	int piece_size = 27;
	int ChessBoard_Lattice = 15;
	private GameObject[] o_clock = new GameObject[2];
	/// <summary>
	/// Slots 0 to 224 hold the stone object for each cell; slot 225 holds an extra white object
	/// created on zoom-in and again in OnInvoke, and destroyed whenever a stone is placed.
	/// </summary>
	private GameObject[] Piece = new GameObject[226];
	
	
	private GameObject o_singlegame ;
	/// <summary>
	/// Board-local position of cell 0; cell num sits at (Start_X + column * piece_size, Start_Y -
	/// row * piece_size), so centre cell 112 (row 7, column 7) lands at (0, -17).
	/// </summary>
	private float Start_X = -189;
	private float Start_Y = 172;
	private float Start_Z ;
	
	private int[] Chessboard = new int[225];
	private int[] Save_Piece = new int[225];
	
	private bool  Scale_bool ;
	
	/// <summary>
	/// Zoom factor applied to the board scale and to both the centring and the drag offsets.
	/// </summary>
	private float Scale_Percentage = 3;
	
	private float MouseLast_x ;
	
	private float MouseLast_y ;
	private bool  Piece_Press ;
	
	/// <summary>
	/// Limits on the clicked cell's y when centring the zoomed view; a click beyond them centres on
	/// the limit instead.
	/// </summary>
	private float Boundary_Uy = 145f;
	private float Boundary_Dy = -152f;
	
	/// <summary>
	/// Clamp range for the zoomed board's parent position while dragging; Piece_Rx is the lower x
	/// bound and Piece_Lx the upper one.
	/// </summary>
	private float Piece_Dy = -435f;
	private float Piece_Uy = 456f;
	
	private float Piece_Lx = 567f;
	private float Piece_Rx = -567f;
	
	/// <summary>
	/// True while clicks on cells are accepted; Down_Piece clears it and each AI placement sets it
	/// again.
	/// </summary>
	private bool  Piece_chance = true;
	
	/// <summary>
	/// Parent position at the start of the current drag; Update adds the scaled mouse offset to it.
	/// </summary>
	private Vector3 Piece_V3 ;
	
	private bool  WIN ;
	
	/// <summary>
	/// 1 when the player moves first and plays black, 2 when the computer does; AI also uses it as
	/// how many moves back to look for its anchor stone.
	/// </summary>
	private int Piece_choice ;
	
	/// <summary>
	/// Set by Start and OnBackIvk so that the next Update starts a fresh game.
	/// </summary>
	private bool  SingleBool ;

	void Awake() {
		o_clock[0] = GameObject.Find ("scene_singlegame/dlg_clock_0");
		o_clock[1] = GameObject.Find ("scene_singlegame/dlg_clock_1");
		o_singlegame = GameObject.Find ("scene_singlegame");
	}

	// Use this for initialization
	void Start () {
		SingleBool = true;
	}
	
	/// <summary>
	/// Resets the board, stones and zoom, and drops a move still pending from the last game, then
	/// draws who starts; Piece_choice 1 means the player moves first, 2 means the computer does.
	/// </summary>
	public void InitGame(){
		// Cancels pending AI and OnInvoke calls, so a move scheduled during the finished game
		// cannot land on the new board.
		CancelInvoke();
		Scale_bool = false;
		o_singlegame.transform.parent.localPosition = Piece_V3 = new Vector3 (0, 0, 0);
		o_singlegame.transform.localScale = new Vector3 (1, 1, 1);
		piece_count = 0;
		Chessboard = new int[225];
		// Runs to 226 so slot 225, the extra white object, is removed too.
		for (int i=0;i<226;i++) {
			if(Piece[i] != null)
				Destroy(Piece[i]);
		}
		
		o_clock [0].SetActive (false);
		o_clock [1].SetActive (false);
		
		Piece_chance = true;
		
		System.Random random = new System.Random();
		// Next(100) yields 0 to 99, so 51 of the 100 values give the player the first move.
		if (random.Next(100) <= 50) {
			Piece_choice = 1;
			o_clock [0].GetComponent<UIClock> ().SetTimer (30000);
			o_clock [1].GetComponent<UIClock> ().SetTimer (0);
			o_clock [1].SetActive (false);
		} else {
			Piece_choice = 2;
			// Player clicks stay blocked until AI places the opening stone one second later.
			Piece_chance = false;
			Invoke("AI",1);
			o_clock [1].GetComponent<UIClock> ().SetTimer (30000);
			o_clock [0].GetComponent<UIClock> ().SetTimer (0);
			o_clock [0].SetActive (false);
		}
		Debug.Log ("WWWWWWWWWWWWWW");
	}
	
	// Update is called once per frame
	void Update () {
		if (SingleBool) {
			SingleBool = false;
			InitGame();
		} else if (Scale_bool) {
			if (Input.GetMouseButton (0) && Piece_Press) {
				// Mouse movement since OnPiecePress, scaled by 3, is added to the drag-start pan;
				// for example, a 10 pixel move right shifts the board 30 units before clamping.
				Vector3 localPosition = new Vector3 ((Input.mousePosition.x - MouseLast_x) * Scale_Percentage, (Input.mousePosition.y - MouseLast_y) * Scale_Percentage, 0) + Piece_V3;
				if (localPosition.x < Piece_Rx) {
					localPosition.x = Piece_Rx;
				}
				if (localPosition.x > Piece_Lx) {
					localPosition.x = Piece_Lx;
				}
				if (localPosition.y > Piece_Uy) {
					localPosition.y = Piece_Uy;
				}
				if (localPosition.y < Piece_Dy) {
					localPosition.y = Piece_Dy;
				}
				o_singlegame.transform.parent.localPosition = localPosition;
			}
		} else if (WIN) {
			InitGame ();
			WIN = false;
		}
	}
	
	/// <summary>
	/// Switches to the login scene, stops both clocks, removes the placed stones and sets
	/// SingleBool so that the next Update runs InitGame.
	/// </summary>
	void OnBackIvk() {
		UIManager.Instance.GoUI(enSceneType.SCENE_SINGLEGAME, enSceneType.SCENE_LOGIN);
		o_clock [0].GetComponent<UIClock> ().SetTimer (0);
		o_clock [1].GetComponent<UIClock> ().SetTimer (0);
		for (int i=0;i<piece_gross;i++) {
			if(Piece[i] != null)
				Destroy(Piece[i]);
		}
		SingleBool = true;
	}

	void OnTimerEnd(){
		AI ();
		Invoke("AI",1);
	}
	
	void OnPieceIvk(GameObject o) {
		Debug.Log ("1111111111111111111111");
		if (Piece_chance) {
			if (!Scale_bool) {
				Scale_bool = true;
				
				float  y_pos;
				// Centres the view by moving the parent opposite to the cell's position, times the
				// zoom; a cell at y = -17 lies within the limits, so the parent moves to y = 51.
				float  x_pos = -(o.transform.localPosition.x);
				
				y_pos = -(o.transform.localPosition.y);
				
				if (o.transform.localPosition.y < Boundary_Dy) {
					y_pos = -Boundary_Dy;
				} else if (o.transform.localPosition.y > Boundary_Uy) {
					y_pos = -Boundary_Uy;
				}
				o_singlegame.transform.parent.localPosition = Piece_V3 =  new Vector3 (x_pos * Scale_Percentage, y_pos * Scale_Percentage, 1);
				o_singlegame.transform.localScale = new Vector3 (Scale_Percentage, Scale_Percentage, 1);
				
				Piece [225] = (GameObject)Instantiate (Resources.Load ("white"));
				Piece [225].transform.parent = GameObject.Find ("scene_singlegame/white").transform;
				Piece [225].transform.localScale = new Vector3 (1, 1, 1);
			} else {
				int num ;
				// Splitting a name such as "piece113" on "piece" leaves "113", which gives cell
				// 112 after subtracting one.
				string[] arr  = o.name.Split(new string[] {"piece"}, StringSplitOptions.RemoveEmptyEntries);
				num = int.Parse(arr[0]) - 1;
				// A click on an occupied cell is ignored and the view stays zoomed.
				if (Chessboard [num] == 0 ) {
					Down_Piece(piece_count ,num);
					Invoke("OnInvoke",1);
				}
			}
		}
	}
	
	/// <summary>
	/// Places the stone for move number piece_ at cell num: odd moves are white (1) and even moves
	/// black (2), so the opening stone is black. It records the cell in Save_Piece, calls Judge,
	/// and always ends the player's turn by clearing Piece_chance.
	/// </summary>
	void Down_Piece(int piece_ ,int num){
		if (piece_ % 2 == 1) {
			
			Piece[num] = (GameObject)Instantiate(Resources.Load("white"));
			Piece[num].transform.parent = GameObject.Find ("scene_singlegame/white").transform;
			Piece[num].name = "white"+num;
			Piece[num].transform.localPosition = new Vector3(Start_X+num % ChessBoard_Lattice*piece_size,Start_Y - num / ChessBoard_Lattice*piece_size,Start_Z);
			Piece[num].transform.localScale = new Vector3 (piece_size,piece_size,1);
			
			Chessboard[num] = 1;
			
			Save_Piece[piece_count] = num;
			piece_count ++;
			
			Judge (num,1);
			
		}else if(piece_ % 2 == 0){
			Piece[num] = (GameObject)Instantiate(Resources.Load("black"));
			Piece[num].transform.parent = GameObject.Find ("scene_singlegame/black").transform;
			Piece[num].name = "black"+num;
			Piece[num].transform.localPosition = new Vector3(Start_X+num % ChessBoard_Lattice*piece_size,Start_Y - num / ChessBoard_Lattice*piece_size,Start_Z);
			Piece[num].transform.localScale = new Vector3 (piece_size,piece_size,1);
			
			Chessboard[num] = 2;
			
			Save_Piece[piece_count] = num;
			piece_count ++;
			
			Judge (num,2);
			
		}
		
		Destroy(Piece[225]);
		Piece_chance = false;
	}
	
	/// <summary>
	/// Restores the unzoomed view and drag state after a player's stone, then lets the computer
	/// reply one second later.
	/// </summary>
	void OnInvoke(){
		
		
		
		Scale_bool = false;
		o_singlegame.transform.parent.localPosition = new Vector3 (0, 0, 0);
		o_singlegame.transform.localScale = new Vector3 (1, 1, 1);
		
		Piece [225] = (GameObject)Instantiate (Resources.Load ("white"));
		Piece [225].transform.parent = GameObject.Find ("scene_singlegame/white").transform;
		Piece [225].transform.localScale = new Vector3 (1, 1, 1);
		
		MouseLast_x =0;
		MouseLast_y = 0;
		Piece_V3 = new Vector3 (0,0,0);
		
		Invoke ("AI",1);
	}
	
	void OnPiecePress(GameObject o){
		MouseLast_x = Input.mousePosition.x;
		MouseLast_y = Input.mousePosition.y;
		Piece_Press = true;
	}
	
	void OnPieceRelease(GameObject o){
		if (Scale_bool) {
			// Keeps the dragged offset so the next drag continues from where this one ended.
			Piece_V3 = o_singlegame.transform.parent.localPosition;
		}
		Piece_Press = false;
	}
	
	/// <summary>
	/// Counts same-coloured stones running out from num on each side along the row, the column and
	/// both diagonals, up to five per side; four others plus the new stone make five and set WIN,
	/// and longer runs win as well. For example, black at 110, 111, 113 and 114 plus a new black at
	/// 112 gives 2 + 2 = 4 along the row. It then stops both clocks on a win, or else hands the
	/// running clock to the other side.
	/// </summary>
	void Judge(int num ,int index){
		int count = 0;
		
		for (int i =1; i<=5; i++) {
			if ((num % 15) -i >= 0) {
				if((Chessboard[num-i] == index ) && (((num-i)/15) == (num/15))){
					count += 1;
				}else
					break;
			}
			
		}
		for (int i =1; i<=5; i++) {
			if ((num % 15) +i < 15) {
				if((Chessboard[num+i] == index ) && (((num+i)/15) == (num/15))){
					count += 1;
				}else
					break;
			}
		}
		if (count >= 4)
			WIN = true;
		
		count = 0;
		for (int i =1; i<=5; i++) {
			if ((num / 15) -i >= 0) {
				if((Chessboard[num-i*15] == index ) && (((num-i*15)%15) == (num%15))){
					count += 1;
				}else
					break;
			}
		}
		for (int i =1; i<=5; i++) {
			if ((num / 15) +i < 15) {
				if((Chessboard[num+i*15] == index ) && (((num+i*15)%15) == (num%15))){
					count += 1;
				}else
					break;
			}
		}
		if (count >= 4)
			WIN = true;
		
		count = 0;
		// A step of 16 moves one row up and one column left (-15 - 1); a step of 14 in the next
		// pair moves up and to the right.
		for (int i =1; i<=5; i++) {
			if ((num / 15) -i >= 0 && (num % 15) - i >= 0) {
				if((Chessboard[num -i*16] == index )){
					count += 1;
				}else
					break;
			}
		}
		for (int i =1; i<=5; i++) {
			if ((num / 15) +i < 15 && (num % 15) + i < 15) {
				if((Chessboard[num +i*16] == index )){
					count += 1;
				}else
					break;
			}
		}
		if (count >= 4)
			WIN = true;
		
		count = 0;
		for (int i =1; i<=5; i++) {
			if ((num / 15) -i >= 0 && (num % 15) + i < 15) {
				if((Chessboard[num -i*14] == index )){
					count += 1;
				}else
					break;
			}
		}
		for (int i =1; i<=5; i++) {
			if ((num / 15) +i < 15 && (num % 15) - i >=0) {
				if((Chessboard[num +i*14] == index )){
					count += 1;
				}else
					break;
			}
		}
		if (count >= 4)
			WIN = true;
		
		if (WIN) {
			
			o_clock [index % 2].GetComponent<UIClock> ().SetTimer (0);
			o_clock [(index + 1) % 2].GetComponent<UIClock> ().SetTimer (0);
			
			o_clock [index % 2].SetActive (false);
			o_clock [(index + 1) % 2].SetActive (false);
		} else {
			// Black (index 2) maps to clock 0 and white to clock 1, so in both branches clock 0
			// runs on the player's turn and clock 1 on the computer's.
			if (Piece_choice == 1) {
				o_clock [(index + 1) % 2].GetComponent<UIClock> ().SetTimer (30000);
				o_clock [index % 2].GetComponent<UIClock> ().SetTimer (0);
				o_clock [index % 2].SetActive (false);
			} else {
				o_clock [index % 2].GetComponent<UIClock> ().SetTimer (30000);
				o_clock [(index + 1) % 2].GetComponent<UIClock> ().SetTimer (0);
				o_clock [(index + 1) % 2].SetActive (false);
			}
		}
	}
	
	/// <summary>
	/// On an empty board it plays the centre. Otherwise it takes as anchor the stone Piece_choice
	/// moves back, which is black in both modes: the player's last stone when the player moves
	/// first, or the computer's own previous stone when it moves first. It looks there for black
	/// runs (p = 2) and falls back to AI(0, 0, num).
	/// </summary>
	public void AI(){
		Debug.Log("piece_count================"+piece_count);
		// A full board leaves no move.
		if (piece_count == piece_gross)
			return;
		int num = Save_Piece [piece_count];
		
		if (piece_count == 0) {
			AI ( 0 , 0, 0);
		} else {
			if(piece_count > 1)
				num = Save_Piece [piece_count - Piece_choice];
			if(AI ( 2 , 1, num)){
				// Only the first recorded stone found is used: both branches of the inner if
				// return, so this falls back to AI(0, 0, num) at most once.
				for (int i =Piece_choice; i<= piece_count; i+=2) {
					if(piece_count - i>=0){
						num = Save_Piece [piece_count - i];
						if(AI ( 0 , 0 ,num))
							return;
						else
							return;
					}		
					if(piece_count==0){
						AI(0,0,0);
					}
				}
			}
		}
		
	}
	
	/// <summary>
	/// Returns false once it has placed a stone and true when it placed none. With p = 0, the num
	/// argument only decides the branch by being zero or not; the anchor is then re-read from
	/// Save_Piece, and the move goes to the first empty neighbour, or else to a random empty cell.
	/// Otherwise it scans each line through num for a run of stones equal to p and plays at an open
	/// end of that run.
	/// </summary>
	bool AI(int p ,int o, int num){
		int count = 0;
		int End_Add = 0;
		
		bool  p_start = false;
		Debug.Log ("p======"+p);
		if (p == 0) {
			
			if(num == 0){
				if(piece_count == 0){
					Down_Piece(piece_count,112);
					// Setting Piece_chance after Down_Piece hands the turn back to the player; the
					// colour itself always follows piece_count parity, not p.
					Piece_chance = true;
					return false;
				}else
					count = 0;
			}else{
				count = 1;
				
				if(piece_count >1)
					count =2;
			}
			
			// With two or more stones the anchor is two moves back, which on the computer's turn
			// is its own previous stone.
			num = Save_Piece [piece_count - count];
			// Left and right are tried only for interior columns, and up and down only for
			// interior rows. For example, anchor 112 tries 111, 113, 97, 127, 96, 98, 128 and then
			// 126.
			if(num%15 - 1 >=0 && num%15 + 1 < 15){
				
				if(Chessboard[num - 1] == 0){
					Down_Piece (piece_count,num-1);
					Piece_chance = true;
					return false;
				}
				
				if(Chessboard[num + 1] == 0){
					Down_Piece (piece_count,num+1);
					Piece_chance = true;
					return false;
				}
				
			}
			if(num - 15 >=0 && num + 15 < 225){
				
				if(Chessboard[num - 15] == 0){
					Down_Piece (piece_count,num-15);
					Piece_chance = true;
					return false;
				}
				
				if(Chessboard[num + 15] == 0){
					Down_Piece (piece_count,num+15);
					Piece_chance = true;
					return false;
				}
				
			}
			
			if (num / 15 - 1 >= 0 && num % 15 - 1 >= 0) {
				if(Chessboard[num - 16] == 0){
					Down_Piece (piece_count,num - 16);
					Piece_chance = true;
					return false;
				}
				
				if(num % 15 + 1 < 15 && Chessboard[num - 14] == 0){
					Down_Piece (piece_count,num - 14);
					Piece_chance = true;
					return false;
				}
			}
			
			if (num / 15 + 1 < 15 && num % 15 + 1 < 15) {
				if(Chessboard[num + 16] == 0){
					Down_Piece (piece_count,num + 16);
					Piece_chance = true;
					return false;
				}
				
				if(num % 15 - 1 >= 0 && Chessboard[num + 14] == 0){
					Down_Piece (piece_count,num + 14);
					Piece_chance = true;
					return false;
				}
			}
			
			System.Random random = new System.Random();
			num = random.Next(225);
			// Up to 999 random draws look for an empty cell; if every draw hits an occupied cell,
			// the method returns true without a move.
			for (int i=0;i<999;i++) {
				if(Chessboard[num] != 0){
					num = random.Next(225);
					Debug.Log ("num========"+num);
				}
				else
					break;
				Debug.Log ("======"+i);
			}
			
			if(Chessboard[num] == 0 ){
				Down_Piece (piece_count,num);
				Piece_chance = true;
				return false;
			}else
				return true;
		}
		
		// Left scan: it counts contiguous p stones, stores the first empty cell past the run in
		// End_Add, and marks that end as closed in p_start when o or the board edge stops the run.
		for (int i =1; i<=5; i++) {
			if ((num % 15) -i >= 0) {
				if((Chessboard[num-i] == p  ) && (((num-i)/15) == (num/15))&& Chessboard[num] != o){
					count += 1;
				}else{
					if(Chessboard[num-i] == 0)
						End_Add = num-i;
					else if(Chessboard[num-i] == o)
						p_start = true;
					break;
				}
			}else{
				p_start = true;
			}
			
		}
		// An empty cell found here overwrites End_Add, so the right-hand end is played when both
		// ends are open.
		for (int i =1; i<=5; i++) {
			if ((num % 15) +i < 15) {
				if((Chessboard[num+i] == p ) && (((num+i)/15) == (num/15)) && Chessboard[num] != o){
					count += 1;
				}else{
					if(Chessboard[num+i] == 0)
						End_Add = num+i;
					else if(Chessboard[num+i] == o && p_start){
						// A run blocked by o or by the edge on both ends is worth nothing, so
						// count is reset.
						count = 0;
					}
					break;
				}
			}else{
				if(p_start){
					count = 0;
				}
			}
			
		}
		// With p = 2, two matching neighbours are enough. For black at 111, 112 and 113 with 110
		// and 114 empty, End_Add is set to 110 and then to 114, and the stone goes to 114.
		if (count >= p){
			Down_Piece (piece_count,End_Add);
			Piece_chance = true;
			return false;
		}
		Debug.Log("AI===2");
		
		// Same scan along the column in steps of 15; End_Add is not reset between directions.
		count = 0;
		p_start = false;
		for (int i =1; i<=5; i++) {
			if ((num / 15) -i >= 0) {
				if((Chessboard[num-i*15] == p ) && (((num-i*15)%15) == (num%15)) && Chessboard[num] != o){
					count += 1;
				}else{
					if(Chessboard[num-i*15] == 0)
						End_Add = num-i*15;
					else if(Chessboard[num-i*15] == o)
						p_start = true;
					break;
				}
			}else{
				p_start = true;
			}
		}
		for (int i =1; i<=5; i++) {
			if ((num / 15) +i < 15) {
				if((Chessboard[num+i*15] == p) && (((num+i*15)%15) == (num%15)) && Chessboard[num] != o){
					count += 1;
				}else{
					if(Chessboard[num+i*15] == 0)
						End_Add = num+i*15;
					else if(Chessboard[num+i*15] == o && p_start){
						count = 0;
					}
					break;
				}
			}else{
				if(p_start){
					count = 0;
				}
			}
		}
		if (count >= p){
			Down_Piece (piece_count,End_Add);
			Piece_chance = true;
			return false;
		}
		Debug.Log("AI===3");
		
		count = 0;
		
		p_start = false;
		for (int i =1; i<=5; i++) {
			if ((num / 15) -i >= 0 && (num % 15) - i >= 0) {
				if((Chessboard[num -i*16] == p) && Chessboard[num] != o){
					count += 1;
				}else{
					if(Chessboard[num -i*16] == 0)
						End_Add = num -i*16;
					else if(Chessboard[num -i*16] == o)
						p_start = true;
					break;
				}
			}else{
				p_start = true;
			}
		}
		for (int i =1; i<=5; i++) {
			if ((num / 15) +i < 15 && (num % 15) + i < 15) {
				if((Chessboard[num +i*16] == p)  && Chessboard[num] != o){
					count += 1;
				}else{
					if(Chessboard[num +i*16] == 0)
						End_Add = num +i*16;
					else if(Chessboard[num+i*16] == o && p_start){
						count = 0;
					}
					break;
				}
			}else{
				if(p_start){
					count = 0;
				}
			}
			
		}
		if (count >= p){
			Down_Piece (piece_count,End_Add);
			Piece_chance = true;
			return false;
		}
		Debug.Log("AI===4");
		
		count = 0;
		
		p_start = false;
		for (int i =1; i<=5; i++) {
			if ((num / 15) -i >= 0 && (num % 15) + i < 15) {
				if((Chessboard[num -i*14] == p)  && Chessboard[num] != o){
					count += 1;
				}else{
					if(Chessboard[num -i*14] == 0)
						End_Add = num -i*14;
					else if(Chessboard[num -i*14] == o)
						p_start = true;
					break;
				}
			}else{
				p_start = true;
			}
		}
		for (int i =1; i<=5; i++) {
			if ((num / 15) +i < 15 && (num % 15) - i >= 0) {
				if((Chessboard[num +i*14] == p ) && Chessboard[num] != o){
					count += 1;
				}else{
					if(Chessboard[num +i*14] == 0)
						End_Add = num +i*14;
					else if(Chessboard[num+i*14] == o   && p_start){
						count = 0;
					}
					break;
				}
			}else{
				if(p_start){
					count = 0;
				}
			}
		}
		if (count >= p){
			Down_Piece (piece_count,End_Add);
			Piece_chance = true;
			return false;
		}
		// No line through num held a long enough run.
		return true;
	}
}
