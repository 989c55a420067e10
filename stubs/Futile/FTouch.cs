// Stand-in for Futile's touch handling: FTouch, FSingleTouchableInterface and FTouchManager (mouse input as one touch).
using System;
using System.Collections.Generic;
using UnityEngine;

public class FTouch {
	public Vector2 position;
	public Vector2 deltaPosition;
}

public interface FSingleTouchableInterface {
	bool HandleSingleTouchBegan(FTouch touch);
	void HandleSingleTouchMoved(FTouch touch);
	void HandleSingleTouchEnded(FTouch touch);
	void HandleSingleTouchCanceled(FTouch touch);
}

// Each frame turns mouse button 0 into one touch in stage coordinates. A press is offered to the targets
// topmost first (on-stage nodes by depth, then the others in the order they were added); the first whose
// HandleSingleTouchBegan returns true gets the moves and the end.
public class FTouchManager {
	List<FSingleTouchableInterface> _targets = new List<FSingleTouchableInterface>();
	FSingleTouchableInterface _captured;
	FTouch _touch;

	public void AddSingleTouchTarget(FSingleTouchableInterface target) {
		if (!_targets.Contains(target)) _targets.Add(target);
	}

	public void RemoveSingleTouchTarget(FSingleTouchableInterface target) {
		_targets.Remove(target);
		if (_captured == target) _captured = null;
	}

	public void Update() {
		Vector2 p = Futile.screen.ScreenToStage(Input.mousePosition);
		if (Input.GetMouseButtonDown(0)) {
			if (_captured != null) {
				FSingleTouchableInterface old = _captured;
				_captured = null;
				old.HandleSingleTouchCanceled(_touch);
			}
			_touch = new FTouch();
			_touch.position = p;
			_touch.deltaPosition = Vector2.zero;
			foreach (FSingleTouchableInterface target in OrderedTargets()) {
				if (!_targets.Contains(target)) continue;
				if (target.HandleSingleTouchBegan(_touch)) {
					_captured = target;
					break;
				}
			}
		} else if (_captured != null && Input.GetMouseButton(0) && p != _touch.position) {
			_touch.deltaPosition = p - _touch.position;
			_touch.position = p;
			_captured.HandleSingleTouchMoved(_touch);
		}
		if (Input.GetMouseButtonUp(0) && _captured != null) {
			FSingleTouchableInterface target = _captured;
			_captured = null;
			_touch.deltaPosition = p - _touch.position;
			_touch.position = p;
			target.HandleSingleTouchEnded(_touch);
		}
	}

	List<FSingleTouchableInterface> OrderedTargets() {
		Futile.stage.UpdateDepths();
		List<FSingleTouchableInterface> list = new List<FSingleTouchableInterface>(_targets);
		List<FSingleTouchableInterface> order = new List<FSingleTouchableInterface>(_targets);
		list.Sort((a, b) => {
			int c = Depth(b).CompareTo(Depth(a));
			return c != 0 ? c : order.IndexOf(a).CompareTo(order.IndexOf(b));
		});
		return list;
	}

	static int Depth(FSingleTouchableInterface target) {
		FNode node = target as FNode;
		return node != null && node.isOnStage ? node.depth : -1;
	}
}
