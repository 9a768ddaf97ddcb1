/*
 * Two-state sprite whose isOn flag stays in step with the last "on" or "off" clip played.
 */
using UnityEngine;

public class Icon : AnimatedSprite {
	
	bool _isOn = true;
	
	public void On() {
		Play("on");
		_isOn = true;
	}
	
	public void Off() {
		Play("off");
		_isOn = false;
	}
	
	public bool isOn {
		get { return _isOn; }
		set {
			if(value) {
				On();
			} else {
				Off();
			}
		}
	}
}
