using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The round: a board of 6 columns by 12 rows of 56 px cells where pairs of Puzzle tiles fall.
/// Bombs and diamonds clear tiles, what is left falls and clears again (a chain), and squares of
/// one color merge into blocks. Level mode ("guanka") plays for the goals of Core.instance.goals,
/// classic until no pair can enter, survival also until its countdown runs out. The pause button
/// opens PauseLayer over the round.
/// </summary>
public class Game : FContainer, FSingleTouchableInterface {
	const int cols = 6;
	const int rows = 12;
	const float cell = 56f;
	// The board's centre sits this far below the stage centre, leaving the top for the scores.
	const float boardOffsetY = 64f;

	public bool isPaused = false;
	// board[column,row], row 0 at the bottom; every cell of a block holds the block's Puzzle.
	public Puzzle[,] board = new Puzzle[cols, rows];
	// The falling pair: [0] the pivot, [1] the tile that turns around it (null once the round is over).
	public Puzzle[] pair;
	// Where pair[1] sits: 0 right of the pivot, 1 below, 2 left, 3 above.
	public int pairTurn;
	public long score = 0;
	public long coins = 0;
	// The step of the last clearing of the last landing (0: nothing cleared).
	public int chain = 0;
	// Pairs that have landed.
	public int pairsDropped = 0;
	// Survival: seconds left.
	public float timeLeft = 0f;
	// Seconds the pair takes to go down one row.
	public float fallInterval = 0.6f;
	// Level mode: the goals with their remaining numbers.
	public List<Goal> goals = new List<Goal>();

	int[] turnX = new int[4] {1, 0, -1, 0};
	int[] turnY = new int[4] {0, -1, 0, 1};
	FContainer boardLayer;
	PauseLayer pauseLayer;
	HLabel scoreLabel;
	HLabel coinLabel;
	HLabel timeLabel;
	List<HLabel> goalLabels = new List<HLabel>();
	float fallTimer = 0f;
	float elapsed = 0f;
	bool dropRequested = false;
	bool isOver = false;
	Vector2 touchStart;
	bool touchDropped;

	public Game() {
		string scene = "Images/img_scene" + (Settings.gameMode == "guanka" ? Settings.level_main : "1");
		Futile.atlasManager.LoadImage(scene);
		FSprite bg = new FSprite(scene);
		AddChild(bg);

		boardLayer = new FContainer();
		AddChild(boardLayer);

		scoreLabel = new HLabel("number_stage_top", "0");
		scoreLabel.x = -290;
		scoreLabel.y = 430;
		AddChild(scoreLabel);

		FSprite coinSprite = new FSprite("catcoin.png");
		coinSprite.width = 30f;
		coinSprite.height = 30f;
		coinSprite.x = -275;
		coinSprite.y = 385;
		AddChild(coinSprite);

		coinLabel = new HLabel("number_goal", "0");
		coinLabel.x = -250;
		coinLabel.y = 385;
		AddChild(coinLabel);

		if(Settings.gameMode == "survival") {
			timeLeft = hasPowerUp(5) ? 150f : 120f;
			timeLabel = new HLabel("number_stage_top", Mathf.CeilToInt(timeLeft).ToString());
			timeLabel.setAlign("center");
			timeLabel.y = 430;
			AddChild(timeLabel);
		}

		if(Settings.gameMode == "classic") {
			Settings.classicBossIndex = 0;
		}

		if(Settings.gameMode == "guanka") {
			showGoals();
		}

		HButton pauseButton = new HButton("button_pause.png");
		pauseButton.x = 270;
		pauseButton.y = 430;
		pauseButton.SignalPress += HandlePauseSignalPress;
		AddChild(pauseButton);

		if(Functions.LoadData("showAD") == "true") {
			Core.showAD();
		}

		spawnPair();
		Futile.instance.SignalUpdate += Update;
		Futile.touchManager.AddSingleTouchTarget(this);
	}

	/// <summary>
	/// The goals as the map's Start popup shows them, each with its remaining number below.
	/// </summary>
	void showGoals() {
		int n = 0;
		foreach(Goal goal in Core.instance.goals) {
			Goal left = new Goal();
			left.color = goal.color;
			left.width = goal.width;
			left.number = goal.number;
			goals.Add(left);

			string imgName = (goal.width > 1 ? "goal_4" : "goal_1") + Settings.colorTable[goal.color];
			Futile.atlasManager.LoadImage("Images/" + imgName);
			FSprite goalBg = new FSprite("Images/" + imgName);
			goalBg.x = -100 + n * 100;
			goalBg.y = 330;
			AddChild(goalBg);

			HLabel num = new HLabel("number_goal", goal.number.ToString());
			num.setAlign("center");
			num.x = goalBg.x;
			num.y = goalBg.y - 40;
			AddChild(num);
			goalLabels.Add(num);
			n++;
		}
	}

	bool hasPowerUp(int index) {
		return Settings.powerupTempList != null && Settings.powerupTempList.Contains(index);
	}

	float cellX(int c) {
		return (c - 2.5f) * cell;
	}

	float cellY(int r) {
		return (r - 5.5f) * cell - boardOffsetY;
	}

	// A piece's position is the centre of its bottom-left cell.
	void place(Puzzle p) {
		p.x = cellX(p.posX);
		p.y = cellY(p.posY);
	}

	bool isFree(int c, int r) {
		return c >= 0 && c < cols && r >= 0 && r < rows && board[c, r] == null;
	}

	int colorOf(Puzzle p) {
		return p.isDiamond ? -1 : (int)p.data;
	}

	Puzzle newTile(int color, bool isDiamond, bool isBomb, int c, int r) {
		Puzzle tile = new Puzzle(isDiamond ? "diamond.png" : Settings.colorTable[color] + ".png");
		tile.data = color;
		tile.mixWidth = 1;
		tile.mixHeight = 1;
		tile.posX = c;
		tile.posY = r;
		place(tile);
		boardLayer.AddChild(tile);
		if(isDiamond) {
			tile.isDiamond = true;
			tile.createBombsEffect();
		} else if(isBomb) {
			tile.isBomb = true;
			tile.animateBomb(color);
		}
		return tile;
	}

	/// <summary>
	/// A new pair enters the two middle cells of the top row, or the round ends when they are taken.
	/// Every 25th pair (and the first, with power-up 1) brings a diamond; the first three bring a
	/// bomb with power-up 0; any other tile is a bomb one time in eight.
	/// </summary>
	void spawnPair() {
		if(board[2, rows - 1] != null || board[3, rows - 1] != null) {
			endRound();
			return;
		}
		int n = pairsDropped + 1;
		int diamond = -1;
		if(n % 25 == 0 || (n == 1 && hasPowerUp(1))) {
			diamond = UnityEngine.Random.Range(0, 2);
		}
		int bomb = -1;
		if(n <= 3 && hasPowerUp(0)) {
			bomb = diamond == -1 ? UnityEngine.Random.Range(0, 2) : 1 - diamond;
		}
		pair = new Puzzle[2];
		for(int i = 0; i < 2; i++) {
			int color = UnityEngine.Random.Range(0, 4);
			bool isDiamond = i == diamond;
			bool isBomb = i == bomb || (!isDiamond && UnityEngine.Random.Range(0, 8) == 0);
			pair[i] = newTile(color, isDiamond, isBomb, 2 + i, rows - 1);
		}
		pairTurn = 0;
		fallTimer = 0f;
	}

	void Update() {
		if(isPaused || isOver) {
			return;
		}
		float dt = Time.deltaTime;
		if(Settings.gameMode == "survival") {
			elapsed += dt;
			timeLeft -= dt;
			if(timeLeft <= 0f) {
				timeLeft = 0f;
				timeLabel.text = "0";
				endRound();
				return;
			}
			timeLabel.text = Mathf.CeilToInt(timeLeft).ToString();
		}
		fallInterval = currentFallInterval();
		if(dropRequested) {
			dropRequested = false;
			landPair();
			return;
		}
		fallTimer += dt;
		if(fallTimer >= fallInterval) {
			fallTimer -= fallInterval;
			if(!movePair(0, -1)) {
				landPair();
			}
		}
	}

	/// <summary>
	/// 0.6 seconds a row, twice that with power-up 3; in survival 5% faster every 20 seconds unless
	/// power-up 6 is on.
	/// </summary>
	float currentFallInterval() {
		float interval = hasPowerUp(3) ? 1.2f : 0.6f;
		if(Settings.gameMode == "survival" && !hasPowerUp(6)) {
			interval /= Mathf.Pow(1.05f, Mathf.FloorToInt(elapsed / 20f));
		}
		return interval;
	}

	bool movePair(int dx, int dy) {
		if(!isFree(pair[0].posX + dx, pair[0].posY + dy) || !isFree(pair[1].posX + dx, pair[1].posY + dy)) {
			return false;
		}
		for(int i = 0; i < 2; i++) {
			pair[i].posX += dx;
			pair[i].posY += dy;
			place(pair[i]);
		}
		return true;
	}

	// A quarter turn of pair[1] around the pivot: right, below, left, above.
	void turnPair() {
		int turn = (pairTurn + 1) % 4;
		int c = pair[0].posX + turnX[turn];
		int r = pair[0].posY + turnY[turn];
		if(!isFree(c, r)) {
			return;
		}
		pairTurn = turn;
		pair[1].posX = c;
		pair[1].posY = r;
		place(pair[1]);
	}

	/// <summary>
	/// Each tile of the pair falls to the lowest free cell of its column, the lower one first; then
	/// the board clears and merges, and the round is won or goes on with a new pair.
	/// </summary>
	void landPair() {
		int first = pair[1].posY < pair[0].posY ? 1 : 0;
		dropTile(pair[first]);
		dropTile(pair[1 - first]);
		pair = null;
		pairsDropped++;
		resolve();
		if(Settings.gameMode == "guanka" && goalsMet()) {
			win();
			return;
		}
		spawnPair();
	}

	void dropTile(Puzzle p) {
		while(p.posY > 0 && board[p.posX, p.posY - 1] == null) {
			p.posY--;
		}
		board[p.posX, p.posY] = p;
		place(p);
	}

	void resolve() {
		chain = 0;
		List<Puzzle> cleared = findCleared();
		while(cleared.Count > 0) {
			chain++;
			clear(cleared, chain);
			fall();
			cleared = findCleared();
		}
		mergeBlocks();
	}

	/// <summary>
	/// A diamond clears itself and every piece of the color it landed on (only itself on the floor);
	/// a bomb beside a piece of its color clears itself and all of that color connected to it.
	/// </summary>
	List<Puzzle> findCleared() {
		List<Puzzle> found = new List<Puzzle>();
		for(int r = 0; r < rows; r++) {
			for(int c = 0; c < cols; c++) {
				Puzzle p = board[c, r];
				if(p == null || p.posX != c || p.posY != r) {
					continue;
				}
				if(p.isDiamond) {
					addOnce(found, p);
					if(r > 0 && board[c, r - 1] != null) {
						addColor(found, colorOf(board[c, r - 1]));
					}
				} else if(p.isBomb && besideColor(p)) {
					addConnected(found, p);
				}
			}
		}
		return found;
	}

	void addOnce(List<Puzzle> list, Puzzle p) {
		if(!list.Contains(p)) {
			list.Add(p);
		}
	}

	void addColor(List<Puzzle> list, int color) {
		for(int r = 0; r < rows; r++) {
			for(int c = 0; c < cols; c++) {
				if(board[c, r] != null && colorOf(board[c, r]) == color) {
					addOnce(list, board[c, r]);
				}
			}
		}
	}

	bool sameColorAt(int c, int r, Puzzle p) {
		return c >= 0 && c < cols && r >= 0 && r < rows && board[c, r] != null && board[c, r] != p && colorOf(board[c, r]) == colorOf(p);
	}

	bool besideColor(Puzzle p) {
		int c = p.posX;
		int r = p.posY;
		return sameColorAt(c - 1, r, p) || sameColorAt(c + 1, r, p) || sameColorAt(c, r - 1, p) || sameColorAt(c, r + 1, p);
	}

	// Every piece of start's color reached from it through side-by-side cells.
	void addConnected(List<Puzzle> list, Puzzle start) {
		int color = colorOf(start);
		bool[,] seen = new bool[cols, rows];
		Stack<int> open = new Stack<int>();
		open.Push(start.posX * rows + start.posY);
		while(open.Count > 0) {
			int at = open.Pop();
			int c = at / rows;
			int r = at % rows;
			if(c < 0 || c >= cols || r < 0 || r >= rows || seen[c, r]) {
				continue;
			}
			seen[c, r] = true;
			if(board[c, r] == null || colorOf(board[c, r]) != color) {
				continue;
			}
			addOnce(list, board[c, r]);
			if(c > 0) open.Push((c - 1) * rows + r);
			if(c < cols - 1) open.Push((c + 1) * rows + r);
			if(r > 0) open.Push(c * rows + r - 1);
			if(r < rows - 1) open.Push(c * rows + r + 1);
		}
	}

	/// <summary>
	/// 100 a cleared cell (a block's cells double) times the chain's step, +50% with power-up 4;
	/// one coin a cell, two with power-up 2.
	/// </summary>
	void clear(List<Puzzle> list, int step) {
		long cells = 0;
		long weighted = 0;
		foreach(Puzzle p in list) {
			int n = p.mixWidth * p.mixHeight;
			cells += n;
			weighted += p.isMixed ? n * 2 : n;
			countGoal(p);
			setCells(p, null);
			p.removing = true;
			p.RemoveFromContainer();
		}
		long gained = 100 * weighted * step;
		if(hasPowerUp(4)) {
			gained = gained * 3 / 2;
		}
		score += gained;
		coins += hasPowerUp(2) ? cells * 2 : cells;
		if(Settings.gameMode == "classic") {
			Settings.classicBossIndex = (int)Math.Min(12, score / 20000);
			unlockReached();
		}
		scoreLabel.text = score.ToString();
		coinLabel.text = coins.ToString();
	}

	// The opponents passed in classic become characters the player may choose (and buy).
	void unlockReached() {
		string unlocked = Functions.LoadData("unlockedCharacters");
		List<string> ids = new List<string>(unlocked.Split(','));
		for(int i = 0; i < Settings.classicBossIndex; i++) {
			if(!ids.Contains(Settings.vsOrder[i].ToString())) {
				ids.Add(Settings.vsOrder[i].ToString());
				unlocked += "," + Settings.vsOrder[i];
			}
		}
		Functions.SaveData("unlockedCharacters", unlocked);
	}

	// A single tile counts for a goal of width 1 of its color, a block once for one of width 2 or more.
	void countGoal(Puzzle p) {
		for(int i = 0; i < goals.Count; i++) {
			Goal goal = goals[i];
			bool fits = p.isMixed ? goal.width >= 2 : goal.width == 1;
			if(fits && goal.number > 0 && goal.color == colorOf(p)) {
				goal.number--;
				goalLabels[i].text = goal.number.ToString();
			}
		}
	}

	bool goalsMet() {
		foreach(Goal goal in goals) {
			if(goal.number > 0) {
				return false;
			}
		}
		return true;
	}

	void setCells(Puzzle p, Puzzle value) {
		for(int x = p.posX; x < p.posX + p.mixWidth; x++) {
			for(int y = p.posY; y < p.posY + p.mixHeight; y++) {
				board[x, y] = value;
			}
		}
	}

	bool canFall(Puzzle p) {
		if(p.posY == 0) {
			return false;
		}
		for(int x = p.posX; x < p.posX + p.mixWidth; x++) {
			if(board[x, p.posY - 1] != null) {
				return false;
			}
		}
		return true;
	}

	// Tiles and whole blocks go down a row at a time while the cells below them are free.
	void fall() {
		bool moved = true;
		while(moved) {
			moved = false;
			for(int r = 1; r < rows; r++) {
				for(int c = 0; c < cols; c++) {
					Puzzle p = board[c, r];
					if(p != null && p.posX == c && p.posY == r && canFall(p)) {
						setCells(p, null);
						p.posY--;
						setCells(p, p);
						place(p);
						moved = true;
					}
				}
			}
		}
	}

	// The piece at (x, y) is a tile or block of the color lying wholly inside the rectangle c, r, w, h.
	bool fits(int x, int y, int c, int r, int w, int h, int color) {
		Puzzle p = board[x, y];
		return p != null && !p.isBomb && !p.isDiamond && (int)p.data == color
			&& p.posX >= c && p.posY >= r && p.posX + p.mixWidth <= c + w && p.posY + p.mixHeight <= r + h;
	}

	bool allFit(int c, int r, int w, int h, int color) {
		for(int x = c; x < c + w; x++) {
			for(int y = r; y < r + h; y++) {
				if(!fits(x, y, c, r, w, h, color)) {
					return false;
				}
			}
		}
		return true;
	}

	/// <summary>
	/// From the bottom-left, each tile or block that is the bottom-left corner of a 2x2 or larger
	/// rectangle of tiles and whole blocks of its color becomes one block of the largest such
	/// rectangle.
	/// </summary>
	void mergeBlocks() {
		for(int r = 0; r < rows - 1; r++) {
			for(int c = 0; c < cols - 1; c++) {
				Puzzle keep = board[c, r];
				if(keep == null || !fits(c, r, c, r, keep.mixWidth, keep.mixHeight, (int)keep.data)) {
					continue;
				}
				int color = (int)keep.data;
				int bestW = keep.mixWidth;
				int bestH = keep.mixHeight;
				for(int w = 2; c + w <= cols; w++) {
					for(int h = 2; r + h <= rows; h++) {
						if(w * h > bestW * bestH && allFit(c, r, w, h, color)) {
							bestW = w;
							bestH = h;
						}
					}
				}
				if(bestW == keep.mixWidth && bestH == keep.mixHeight) {
					continue;
				}
				for(int x = c; x < c + bestW; x++) {
					for(int y = r; y < r + bestH; y++) {
						if(board[x, y] != keep) {
							board[x, y].RemoveFromContainer();
						}
					}
				}
				keep.mixWidth = bestW;
				keep.mixHeight = bestH;
				keep.isMixed = true;
				setCells(keep, keep);
				// The kept piece is the bottom-left one, so no shift puts the block's origin there.
				keep.mix(0f, "left");
			}
		}
	}

	/// <summary>
	/// Level mode: 3 stars within 20 pairs, 2 within 35, else 1; the best stars are kept and the next
	/// level is unlocked when this one was the highest unlocked.
	/// </summary>
	void win() {
		isOver = true;
		int level = Convert.ToInt16(Settings.level_index);
		int stars = pairsDropped <= 20 ? 3 : (pairsDropped <= 35 ? 2 : 1);
		if(stars > Convert.ToInt16(Functions.LoadData("l" + level + "stars"))) {
			Functions.SaveData("l" + level + "stars", stars.ToString());
		}
		int unlocked = Convert.ToInt16(Functions.LoadData("unlockedLevel"));
		if(level == unlocked && unlocked < 100) {
			Functions.SaveData("unlockedLevel", (level + 1).ToString());
		}
		Core.instance.gainCoins(coins.ToString());
		Core.instance.GoToPage(new GameoverLayer(score.ToString(), coins.ToString(), "win", stars));
	}

	// No room for a new pair, or the survival countdown at zero.
	void endRound() {
		isOver = true;
		if(pair != null) {
			pair[0].RemoveFromContainer();
			pair[1].RemoveFromContainer();
			pair = null;
		}
		Core.instance.gainCoins(coins.ToString());
		if(Settings.gameMode == "guanka") {
			PauseLayer.reduceEnergy();
			Core.instance.GoToPage(new GameoverLayer(score.ToString(), coins.ToString(), "lose", 0));
		} else {
			Core.instance.GoToPage(new GameOverClassic(score.ToString(), coins.ToString(), "gameover", 0));
		}
	}

	/// <summary>
	/// Opens PauseLayer over the round, or closes it when it is open.
	/// </summary>
	public void HandlePauseSignalPress(FButton obj) {
		if(!isPaused) {
			isPaused = true;
			pauseLayer = new PauseLayer(score.ToString(), coins.ToString());
			AddChild(pauseLayer);
		} else {
			isPaused = false;
			if(pauseLayer != null) {
				pauseLayer.RemoveFromContainer();
				pauseLayer = null;
			}
		}
	}

	bool onBoard(Vector2 local) {
		return local.x >= cellX(0) - cell / 2 && local.x <= cellX(cols - 1) + cell / 2 && local.y >= cellY(0) - cell / 2 && local.y <= cellY(rows - 1) + cell / 2;
	}

	/// <summary>
	/// Only touches on the board are taken, so the buttons get theirs.
	/// </summary>
	public bool HandleSingleTouchBegan(FTouch touch) {
		if(isPaused || isOver || pair == null) {
			return false;
		}
		Vector2 local = boardLayer.GlobalToLocal(touch.position);
		if(!onBoard(local)) {
			return false;
		}
		touchStart = local;
		touchDropped = false;
		return true;
	}

	// A drag down of more than a cell drops the pair (on the next frame).
	public void HandleSingleTouchMoved(FTouch touch) {
		if(isPaused || isOver || touchDropped) {
			return;
		}
		Vector2 local = boardLayer.GlobalToLocal(touch.position);
		if(touchStart.y - local.y > cell) {
			touchDropped = true;
			dropRequested = true;
		}
	}

	/// <summary>
	/// A tap left of the pair's columns moves it a column left, right of them a column right, and
	/// between their edges turns it a quarter.
	/// </summary>
	public void HandleSingleTouchEnded(FTouch touch) {
		if(isPaused || isOver || touchDropped || pair == null) {
			return;
		}
		Vector2 local = boardLayer.GlobalToLocal(touch.position);
		if(touchStart.y - local.y > cell) {
			dropRequested = true;
			return;
		}
		int left = Math.Min(pair[0].posX, pair[1].posX);
		int right = Math.Max(pair[0].posX, pair[1].posX);
		if(local.x < cellX(left) - cell / 2) {
			movePair(-1, 0);
		} else if(local.x > cellX(right) + cell / 2) {
			movePair(1, 0);
		} else {
			turnPair();
		}
	}

	public void HandleSingleTouchCanceled(FTouch touch) {
	}

	public override void HandleRemovedFromStage() {
		Futile.instance.SignalUpdate -= Update;
		Futile.touchManager.RemoveSingleTouchTarget(this);
		// The tiles' own update handlers and particles go with them.
		foreach(Puzzle p in board) {
			if(p != null) {
				p.RemoveFromContainer();
			}
		}
		if(pair != null) {
			pair[0].RemoveFromContainer();
			pair[1].RemoveFromContainer();
		}
		base.HandleRemovedFromStage();
	}
}
