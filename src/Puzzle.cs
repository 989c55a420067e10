/*
 * A board piece: a container around one sprite, with public fields for grid position, block size
 * and state. animateBomb cycles a six-frame coloured bomb animation from Futile's update signal.
 * createBombsEffect attaches a particle clone that follows the piece. mix turns the piece into a
 * mixWidth by mixHeight block of tiled images. HandleRemovedFromContainer unhooks both update
 * handlers and destroys the clone, so these effects run until the piece leaves its container.
 */
using System;
using UnityEngine;

public class Puzzle : FContainer
{
	public int decreaseMixX = 1;
	public int increaseMixX = 2;
	public int decreaseMixY = 1;
	public int increaseMixY = 2;
	public bool removing = false;
	public string name;
	public int mixWidth;
	public int mixHeight;
	public int posY;
	public int posX;
	public float vy;
	public float vx;
	public bool isMixed = false;
	public bool isBomb = false;
	public bool isDiamond = false;
				
	public FSprite puzzle;
	private FAtlasElement[] animationTextures;
	private int _frameIndex;
	
	private ParticleSystem part;
	private GameObject clone;
	
	public Puzzle(string filename)
	{
		puzzle = new FSprite(filename);
		AddChild(puzzle);
	}
	
	public float width
	{
		// Sizes are in the parent's space. A 56-pixel sprite at scale 2 reads as 112, and setting
		// 112 stores 56 back on the sprite.
		get{ return puzzle.width * scale; }
		set{ puzzle.width = value / scale; }
	}
	
	public float height
	{
		get{ return puzzle.height * scale; }
		set{ puzzle.height = value / scale; }
	}
	
	public void SetElementByName(string filename)
	{
		puzzle.SetElementByName(filename);
	}
	
	private string getFilename(int color) {
		// Codes 0, 1 and 2 give green, red and yellow; any other value gives blue.
		return color == 0 ? "green" : color == 1 ? "red" : color == 2 ? "yellow" : "blue";
	}
	
	public void animateBomb(int color) {
		
		// The value 99 leaves the piece without animation.
		if(color == 99) {
			return;
		}
		
		animationTextures = new FAtlasElement[6];
		string filename = getFilename(color);
		for (int i = 0; i < 6; i++){
			// Frames are named by colour and number 1 to 6, such as b_red1.png through b_red6.png.
			animationTextures[i] = Futile.atlasManager.GetElementWithName("b_" + filename + (i+1) + ".png");
		}
		
		// Added once however often this is called, as removal takes it off once.
		Futile.instance.SignalUpdate -= UpdateForAnimation;
		Futile.instance.SignalUpdate += UpdateForAnimation;
	}
	
	private void UpdateForAnimation(){
		// Advances one frame on every fourth rendered frame and wraps after the sixth.
		if(Time.frameCount % 4 == 0){
			_frameIndex = (_frameIndex+1) % 6;
			puzzle.element = animationTextures[_frameIndex];
		}	
	}
	
	public void createBombsEffect() {
		
		GameObject go = Core.instance.particle_diamond;
		
		// A second call replaces the first effect.
		if (part != null) {
			Futile.instance.SignalUpdate -= Update;
			GameObject.Destroy(clone);
		}
		// The particle is a clone of a shared template, so each piece owns and destroys its own
		// copy.
		clone = (GameObject)GameObject.Instantiate(go);
		clone.SetActive(true);
		part = clone.GetComponent<ParticleSystem>();
		part.transform.position = new Vector3((base.x) * Settings.spriteScale, (base.y) * Settings.spriteScale + 6 * Futile.resourceScale, 1);
		part.Play();
		Futile.instance.SignalUpdate += Update;
	}
	
	private void Update() {
		if (part.transform.position.x != base.x || part.transform.position.y != base.y) {
			part.transform.position = new Vector3((base.x) * Settings.spriteScale, (base.y) * Settings.spriteScale + 6 * Futile.resourceScale, 1);	
		}
	}
	
	
	public override void HandleRemovedFromContainer ()
	{
		if (part != null) {
			Futile.instance.SignalUpdate -= Update;
			GameObject.Destroy(clone);
		}
		
		// A non-null frame array marks that UpdateForAnimation was hooked by animateBomb.
		if(animationTextures != null) {
			Futile.instance.SignalUpdate -= UpdateForAnimation;	
		}
		
		base.HandleRemovedFromContainer ();
	}
	
	public void setShader() {
		for(int i = 0; i < GetChildCount(); i++) {
			// The cast relies on every child being an FSprite, which the constructor and mix both
			// keep.
			FSprite spr = (FSprite) GetChildAt(i);
			spr.shader = FShader.Additive;
		}
	}
	
	public void setInviable() {
		for(int i = 0; i < GetChildCount(); i++) {
			FSprite spr = (FSprite) GetChildAt(i);
			spr.shader = FShader.Normal;
			spr.isVisible = false;
		}
		this.isVisible = false;
	}
	
	private void createParticle() {
		GameObject go = Core.instance.particle_star;
		GameObject clone = (GameObject)GameObject.Instantiate(go);
		clone.SetActive(true);
		ParticleSystem part = clone.GetComponent<ParticleSystem>();
		// Centers the burst on the block. For mixWidth 3 and 56-pixel cells, x = base.x - 28 + 84,
		// which is the middle of three cells whose first is centered on base.x.
		float x = base.x - 28 + (mixWidth * 56) / 2;
		float y = base.y - 28 + (mixHeight * 56) / 2;
		part.transform.position = new Vector3(x * Settings.spriteScale, y * Settings.spriteScale, 1);
		part.Play();
		// The clone is destroyed two seconds later, with no other reference kept.
		GameObject.Destroy(clone, 2.0f);
	}
	
	public void mix(float fix, string direction) {
		if(direction == "left") {
			base.x -= fix;
		} else if(direction == "down") {
			base.y -= fix;
		}
		
		createParticle();
		
		// i stays 0 here, so the first child is removed until the container is empty.
		for(int i = 0; i < GetChildCount(); i--, i++) {
			GetChildAt(i).RemoveFromContainer();
		}
		
		FSprite[][] all = new FSprite[mixHeight][];
		for(int y = 0; y < mixHeight; y++) {
			all[y] = new FSprite[mixWidth];
		}
		
		// Picks a nine-slice tile by position. For a 3 by 2 block, row 0 reads _07, _08, _09 and
		// row 1 reads _01, _02, _03. data must hold a boxed int colour code for the unboxing cast.
		for(int y = 0; y < mixHeight; y++) {
			for(int x = 0; x < mixWidth; x++) {
				string item = "";
				
				if(x == 0 && y == 0) {
					item = getFilename((int)data) + "_07.png";
				} else if(x == 0 && y + 1 == mixHeight) {
					item = getFilename((int)data) + "_01.png";
				} else if(x + 1 == mixWidth && y == 0) {
					item = getFilename((int)data) + "_09.png";
				} else if(x + 1 == mixWidth && y + 1 == mixHeight) {
					item = getFilename((int)data) + "_03.png";
				} else {
					item = getFilename((int)data) + "_05.png";
				}
				
				if(x == 0) {
					if(y > 0 && y < mixHeight - 1) {
						item = getFilename((int)data) + "_04.png";
					} 
				} else if(x == mixWidth - 1 ) {
					if(y > 0 && y < mixHeight - 1) {
						item = getFilename((int)data) + "_06.png";
					} 
				} else if(y == 0) {
					if(x > 0 && x < mixWidth - 1) {
						item = getFilename((int)data) + "_08.png";
					} 
				} else if(y == mixHeight - 1 && x > 0 && x < mixWidth - 1) {
					item = getFilename((int)data) + "_02.png";
				}
				all[y][x] = new FSprite(item);
				all[y][x].x = all[y][x].width * x;
				all[y][x].y = all[y][x].height * y;
				AddChild(all[y][x]);
				all[y][x].shader = FShader.Additive;
			}
		}
		
		FSoundManager.PlaySound("6_sound");
		
		// The short alpha tween serves as a delay. Its completion switches the tiles to the Z_T4
		// shader unless the piece is being removed or is hidden.
		Go.to(this, 0.05f, new GoTweenConfig().floatProp("alpha", 1f).onComplete(delegate(AbstractGoTween tween){
			if (!removing) {
				if (isVisible){
					for(int i = 0; i < GetChildCount(); i++) {
						FSprite spr = (FSprite) GetChildAt(i);
						spr.shader = FShader.Z_T4;
					}
				}
			}
			
		}));			
	}
	
}
