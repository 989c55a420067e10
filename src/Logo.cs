/*
 * Shows a single logo sprite raised 10 units. A frame-stepping method advances through a list of
 * atlas elements every third rendered frame; after the last frame it shows the first element and
 * waits past 1.8 seconds of accumulated time before restarting.
 */
using System.Collections.Generic;
using UnityEngine;

public class Logo : FContainer
{
	public FSprite logoBg;
	
	private FSprite _logo;
	private int _frameIndex;
	private float _timer;
	
	List<FAtlasElement> _animation = new List<FAtlasElement>();
	
	public Logo()
	{
		_logo = new FSprite("logo_1.png");
		_logo.y += 10;
		AddChild(_logo);
	}
	
	public override void HandleRemovedFromStage ()
	{
		base.HandleRemovedFromStage();
	}
	
	void updateAniamtion ()
	{
		if(_frameIndex == _animation.Count - 1)
		{
			_logo.element = _animation[0];
			
			_timer += Time.deltaTime;
			
			if(_timer > 1.8f)
			{
				_timer = 0;
				
				_frameIndex = 0;
			}
			return;
		}
		
		if(Time.frameCount % 3 == 0)
		{
			_frameIndex = (_frameIndex + 1) % _animation.Count;
			
			_logo.element = _animation[_frameIndex];
		}

	}
}
