/*
 * Runs one step of a transition read from XML: from startTime, over duration seconds, it eases an
 * object's position, rotation or scale, blends its sprite colour, counts its text number,
 * reparents it at startTime, or just waits. ParseXmlNode fills the fields from child elements.
 * Init then takes the start value from the object and links each goto or resetLoop to the sibling
 * node with that tag. Update is driven by a shared timer. When the time is up, the node snaps to
 * its target, and GotoTargetNode either restarts the linked nodes, which chains and loops steps,
 * or destroys the object.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Xml;

public class TransitionNode
{
	/// <summary>
	/// Other nodes' goto and resetLoop elements find this node by this name. A node whose tag is
	/// not the empty string is still kept by Update after it finishes, so it can be restarted.
	/// </summary>
	public string tag;
	/// <summary>
	/// Made on the first goto or resetLoop element and left null otherwise, so every user checks it
	/// for null.
	/// </summary>
	public List<TargetNode> targetNodes;

	/// <summary>
	/// The target case of ParseXmlNode reads this, so the type element must come before target in
	/// the XML for a PARENT node.
	/// </summary>
	public TRANS_TYPE type;
	/// <summary>
	/// End value: x, y and z for transforms, r, g, b and a for colour, and x alone for a number.
	/// </summary>
	public Vector4 target;
	/// <summary>
	/// When not all zero, Init turns it into target = start + offset for position, rotation, scale
	/// and colour.
	/// </summary>
	public Vector4 offset;
	/// <summary>
	/// Seconds on the caller's timer at which the tween begins. Stop sets it to -1, which
	/// GotoTargetNode and UpdateParent treat as stopped.
	/// </summary>
	public float startTime;
	public float duration;
	/// <summary>
	/// For position and scale, multiplies the x and y of offset or target by Main.APP_SCALE at
	/// Init.
	/// </summary>
	public bool appScale;

	/// <summary>
	/// Set on every update that is still inside the tween, and cleared when GotoTargetNode finishes
	/// the node.
	/// </summary>
	public bool active;
	public string textFormat;
	/// <summary>
	/// Set when the node finishes, and cleared by Init and Reset. With active it makes the end step
	/// run once: the test active || !_everActive also lets a node that is already past its end on
	/// its first update snap to its target.
	/// </summary>
	private bool _everActive;

	public bool debug;

	/// <summary>
	/// Each is called as (start, end, percent); X and Y ease both x and y, while Z is used only for
	/// rotation.
	/// </summary>
	public MathUtils.EaseEquation EaseSRTX = MathUtils.EaseInOutQuad;
	public MathUtils.EaseEquation EaseSRTY = MathUtils.EaseInOutQuad;
	public MathUtils.EaseEquation EaseSRTZ = MathUtils.EaseInOutQuad;

	/// <summary>
	/// The value the tween starts from, taken by Init and again by each Reset.
	/// </summary>
	private Vector4 _start;
	/// <summary>
	/// Only the first of these three found on the object is used for colour; NUMBER uses only the
	/// text mesh.
	/// </summary>
	private tk2dBaseSprite _sprite;
	private tk2dAnimatedSprite _animSprite;
	private tk2dTextMesh _textSprite;
	/// <summary>
	/// Destroyed in place of the animated object when _destroy is set.
	/// </summary>
	private Transform _owner;
	/// <summary>
	/// Parent for a PARENT node, found by name while parsing; null moves the object to the scene
	/// root.
	/// </summary>
	private Transform _targetParent;
	private bool _destroy;
	private string _XMLFile;

	/// <summary>
	/// Called once per child element of the node. Comments are skipped and unknown names are
	/// logged. Malformed numbers or booleans make the parse calls throw.
	/// </summary>
	public void ParseXmlNode(XmlNode xmlNode, string XMLFile)
	{
		switch(xmlNode.Name)
		{
		case "type":
			// Case is ignored, so "position" matches POSITION.
			this.type = (TRANS_TYPE)System.Enum.Parse(typeof(TRANS_TYPE), xmlNode.InnerText, true);
			break;
		case "target":
			if(type != TRANS_TYPE.PARENT)
			{
				this.target = MathUtils.ParseVector4(xmlNode.InnerText);
			}
			else
			{
				// The literal text "null" means detach. Any other name is looked up now, so that
				// object must already be in the scene when the XML is read.
				if(xmlNode.InnerText == "null")
				{
					_targetParent = null;
				}
				else
				{
					GameObject parentObj = GameObject.Find(xmlNode.InnerText);
					_targetParent = parentObj != null ? parentObj.transform : null;
					if(_targetParent == null)
						Utils.LogError("Target parent not found:" + xmlNode.InnerText + ": " + XMLFile);
				}
			}
			break;
		case "offset":
			this.offset = MathUtils.ParseVector4(xmlNode.InnerText);
			break;
		case "startTime":
			this.startTime = float.Parse(xmlNode.InnerText);
			break;
		case "duration":
			this.duration = float.Parse(xmlNode.InnerText);
			break;
		case "appScale":
			this.appScale = bool.Parse(xmlNode.InnerText);
			break;
		case "goto":
		// Both kinds hold the tag of the node to act on; only goto can carry a loop count.
		case "resetLoop":
			if(targetNodes == null)
				targetNodes = new List<TargetNode>();
			TargetNode target = new TargetNode();
			target.tag = xmlNode.InnerText;
			if(xmlNode.Name == "goto")
			{
				// loop is the running counter that GotoTargetNode counts down, and loopCount is
				// the value ResetLoop puts back.
				XmlNode loopNode = xmlNode.Attributes.GetNamedItem("loop");
				if(loopNode != null)
					target.loop = target.loopCount = int.Parse(loopNode.Value);
			}
			else
				target.resetLoop = true;
			targetNodes.Add(target);
			break;
		case "textFormat":
			this.textFormat = xmlNode.InnerText;
			break;
		case "debug":
			this.debug = bool.Parse(xmlNode.InnerText);
			break;
		case "destroy":
			this._destroy = bool.Parse(xmlNode.InnerText);
			break;
		case "EaseSRTX":
			EaseSRTX = MathUtils.GetEaseEquationByName (xmlNode.InnerText, XMLFile);
			break;
		case "EaseSRTY":
			EaseSRTY = MathUtils.GetEaseEquationByName (xmlNode.InnerText, XMLFile);
			break;
		case "EaseSRTZ":
			EaseSRTZ = MathUtils.GetEaseEquationByName (xmlNode.InnerText, XMLFile);
			break;
		case "#comment":
			break;
		default:
			Utils.LogError("Unsupported transition param:" + xmlNode.Name + ": " + XMLFile);
			break;
		}
	}

	/// <summary>
	/// Must follow parsing. nodes is the full list of sibling nodes that tags are matched against;
	/// PARENT and NONE nodes take no start value.
	/// </summary>
	public void Init(GameObject obj, Transform owner, List<TransitionNode> nodes, string XMLFile)
	{
		_everActive = false;
		_owner = owner;
		_XMLFile = XMLFile;
		switch(type)
		{		
		case TRANS_TYPE.POSITION:
			InitPosition(obj);
			break;

		case TRANS_TYPE.ROTATION:
			InitRotation(obj);
			break;

		case TRANS_TYPE.SCALE:
			InitScale(obj);
			break;

		case TRANS_TYPE.COLOR:
			InitColor(obj);
			break;

		case TRANS_TYPE.NUMBER:
			InitNumber(obj);
			break;
		}

		// Each target links to the first node with its tag. One with no match keeps a null node,
		// which GotoTargetNode logs and skips.
		if(targetNodes != null && nodes != null)
		{
			foreach(TargetNode targetNode in targetNodes)
			{
				foreach(TransitionNode node in nodes)
				{
					if(targetNode.tag == node.tag)
					{
						targetNode.node = node;
						break;
					}
				}
			}
		}
	}

	/// <summary>
	/// Copies only type, offset and timing. Target, tag, easing, links and text format are not
	/// copied.
	/// </summary>
	public void Clone(TransitionNode source)
	{
		this.type = source.type;
		this.offset = source.offset;
		this.startTime = source.startTime;
		this.duration = source.duration;
		this.appScale = source.appScale;
	}

	/// <summary>
	/// True once the node has reached its end and has not been restarted since.
	/// </summary>
	public bool finished
	{
		get
		{
			return !active && _everActive;
		}
	}

	void InitPosition(GameObject obj)
	{
		_start = obj.transform.localPosition;

		_InitAppScaleParams();
	}

	void InitRotation(GameObject obj)
	{
		_start = obj.transform.eulerAngles;
		
		// Unlike position and scale, rotation ignores appScale and keeps an all-zero target, which
		// turns the object to zero.
		if(offset != Vector4.zero)
		{
			target = _start + offset;
		}
	}

	void InitScale(GameObject obj)
	{
		_start = obj.transform.localScale;

		_InitAppScaleParams();
	}

	/// <summary>
	/// An offset wins over a target. Example: start (100, 50), offset (20, 0), APP_SCALE 2 with
	/// appScale gives an offset of (40, 0) and a target of (140, 50). An all-zero target counts as
	/// unset, so the node stays at its start.
	/// </summary>
	void _InitAppScaleParams()
	{
		if(offset != Vector4.zero)
		{
			if(appScale)
			{
				offset.x *= Main.APP_SCALE; 
				offset.y *= Main.APP_SCALE;
			}
			
			target = _start + offset;
		}
		else if(target != Vector4.zero)
		{
			if(appScale)
			{
				target.x *= Main.APP_SCALE; 
				target.y *= Main.APP_SCALE;
			}
		}
		else
		{
			target = _start;
		}
	}

	/// <summary>
	/// The colour becomes a Vector4 of r, g, b and a, so an offset is added channel by channel.
	/// </summary>
	void InitColor(GameObject obj)
	{
		_sprite = obj.GetComponent<tk2dBaseSprite>();
		if(_sprite != null)
		{
			_start = _sprite.color;
		}
		else
		{
			_animSprite = obj.GetComponent<tk2dAnimatedSprite>();
			if(_animSprite != null)
			{
				_start = _animSprite.color;
			}
			else
			{
				_textSprite = obj.GetComponent<tk2dTextMesh>();
				if(_textSprite != null)
				{
					_start = _textSprite.color;
				}
				else
				{
					Utils.LogError("COLOR node:" + tag + " has no valid sprite: " + _XMLFile);
				}
			}
		}
		
		if(offset != Vector4.zero)
		{
			target = _start + offset;
		}
	}

	void InitNumber(GameObject obj)
	{
		_textSprite = obj.GetComponent<tk2dTextMesh>();
		if(_textSprite == null) { Utils.LogError("NUMBER node:" + tag + " has no valid sprite: " + _XMLFile); return; }

		// Commas are removed first, so text "1,250" starts the count at 1250; text that is not an
		// integer throws.
		int numberStart = int.Parse(_textSprite.text.Replace(",", string.Empty));
		_start = new Vector4(numberStart, 0, 0, 0);
	}

	/// <summary>
	/// Restarts the node from the object's current state at newStartTime. The target is not worked
	/// out again, so an offset node now runs from where the object is to the target set at Init.
	/// </summary>
	public void Reset(GameObject obj, float newStartTime)
	{
		switch(type)
		{		
		case TRANS_TYPE.POSITION:
			_start = obj.transform.localPosition;
			break;

		case TRANS_TYPE.ROTATION:
			_start = obj.transform.eulerAngles;
			break;
			
		case TRANS_TYPE.SCALE:
			_start = obj.transform.localScale;
			break;

		case TRANS_TYPE.COLOR:
			_start = _sprite != null ? _sprite.color : 
				_animSprite != null ? _animSprite.color : 
				_textSprite != null ? _textSprite.color :
				Color.white;
			break;

		case TRANS_TYPE.NUMBER:
			_start.x = _textSprite != null ? float.Parse(_textSprite.text) : 0;
			break;
		}
		this.startTime = newStartTime;
		_everActive = false;
		if(debug)
			Utils.LogError("reset node:" + this.tag + " startTime:" + this.startTime.ToString(".00") + ": " + _XMLFile);
	}

	/// <summary>
	/// Puts back the loop counters of this node's own gotos, so each may fire its full count again.
	/// </summary>
	public void ResetLoop()
	{
		if(targetNodes != null)
		{
			foreach(TargetNode targetNode in targetNodes)
			{
				targetNode.loop = targetNode.loopCount;
				if(debug)
					Utils.LogError("reset looped node:" + this.tag + " loop:" + targetNode.loop + ": " + _XMLFile);
			}
		}
	}

	/// <summary>
	/// With startTime at -1, GotoTargetNode follows no targets and a PARENT node never reparents.
	/// </summary>
	public void Stop()
	{
		startTime = -1;
	}

	/// <summary>
	/// Hands off by type; a type with no case returns false.
	/// </summary>
	public bool Update(GameObject obj, float timer)
	{
		switch(type)
		{		
		case TRANS_TYPE.POSITION:
			return UpdatePosition(obj, timer);

		case TRANS_TYPE.ROTATION:
			return UpdateRotation(obj, timer);
			
		case TRANS_TYPE.SCALE:
			return UpdateScale(obj, timer);

		case TRANS_TYPE.COLOR:
			return UpdateColor(obj, timer);

		case TRANS_TYPE.NUMBER:
			return UpdateNumber(obj, timer);

		case TRANS_TYPE.PARENT:
			return UpdateParent(obj, timer);

		case TRANS_TYPE.NONE:
			return UpdateEmpty(obj, timer);
		}
		return false;
	}

	bool UpdatePosition(GameObject obj, float timer)
	{
		// Example: startTime 0.5, duration 2 and timer 1.5 give a percent of 0.5. A duration of 0
		// or less ends the tween at once, and before startTime the percent is below 0 but still
		// counts as running.
		float percent = duration > 0 ? (timer - startTime) / duration : 1;

		if(percent < 1.0f)
		{
			// z is set straight to target.z without easing.
			obj.transform.localPosition = new Vector3(
				EaseSRTX(_start.x, target.x, percent), 
				EaseSRTY(_start.y, target.y, percent), 
				target.z);
			if(debug)
				Utils.LogWarning("- update node:" + tag + " position:" + obj.transform.localPosition + " t:" + percent.ToString("0.00") + ": " + _XMLFile);
			active = true;
			return true;
		}
		else
		{
			// The end step runs on the first update past the end and not again until a Reset.
			if(active || !_everActive)
			{
				obj.transform.localPosition = target;
				GotoTargetNode(obj, timer);
			}
		}

		// After finishing, only a tagged node stays, since active is now false. A destroying node
		// returns early without clearing active.
		return _shouldWeKeepThisNode;
	}

	bool UpdateRotation(GameObject obj, float timer)
	{
		float percent = duration > 0 ? (timer - startTime) / duration : 1;
		
		if(percent < 1.0)
		{
			obj.transform.eulerAngles = new Vector3(
				EaseSRTX(_start.x, target.x, percent), 
				EaseSRTY(_start.y, target.y, percent), 
			    EaseSRTZ(_start.z, target.z, percent));
			if(debug)
				Utils.LogWarning("- update node:" + tag + " rotation:" + obj.transform.eulerAngles + " t:" + percent.ToString("0.00") + ": " + _XMLFile);
			active = true;
			return true;
		}
		else
		{
			if(active || !_everActive)
			{
				obj.transform.eulerAngles = target;
				GotoTargetNode(obj, timer);
			}
		}

		return _shouldWeKeepThisNode;
	}

	bool UpdateScale(GameObject obj, float timer)
	{
		float percent = duration > 0 ? (timer - startTime) / duration : 1;
		
		if(percent < 1.0f)
		{
			obj.transform.localScale = new Vector3(
				EaseSRTX(_start.x, target.x, percent), 
				EaseSRTY(_start.y, target.y, percent), 
				target.z);
			if(debug)
				Utils.LogWarning("- update node:" + tag + " scale:" + obj.transform.localScale + " t:" + percent.ToString("0.00") + ": " + _XMLFile);
			active = true;
			return true;
		}
		else
		{
			if(active || !_everActive)
			{
				obj.transform.localScale = target;
				GotoTargetNode(obj, timer);
			}
		}

		return _shouldWeKeepThisNode;
	}

	bool UpdateColor(GameObject obj, float timer)
	{
		float percent = duration > 0 ? (timer - startTime) / duration : 1;
		
		if(percent < 1.0f)
		{
			// Colour blends linearly on all four channels; the ease equations are not used.
			Vector4 color = Vector4.Lerp(_start, target, percent);
			if(_sprite != null)
			{
				_sprite.color = color;
			}
			else if(_animSprite != null)
			{
				_animSprite.color = color;	
			}
			else if(_textSprite != null)
			{
				_textSprite.color = color;
				// A text mesh shows a new colour only after Commit.
				_textSprite.Commit();
			}
			if(debug)
				Utils.LogWarning("- update node:" + tag + " color:" + color + " t:" + percent.ToString("0.00") + ": " + _XMLFile);
			active = true;
			return true;
		}
		else
		{
			if(active || !_everActive)
			{
				if(_sprite != null)
				{
					_sprite.color = target;
				}
				else if(_animSprite != null)
				{
					_animSprite.color = target;
				}
				else if(_textSprite != null)
				{
					_textSprite.color = target;
					_textSprite.Commit();
				}
				GotoTargetNode(obj, timer);
			}
		}
		
		return _shouldWeKeepThisNode;
	}

	bool UpdateNumber(GameObject obj, float timer)
	{
		float percent = duration > 0 ? (timer - startTime) / duration : 1;
		
		if(percent < 1.0f)
		{
			// Truncated to an int. Example: from 0 to 1000 at percent 0.25 gives 250; the text is
			// rewritten only when the shown number differs.
			int val = (int)Mathf.Lerp(_start.x, target.x, percent);
			
			if(_textSprite != null && int.Parse(_textSprite.text.Replace(",", string.Empty)) != val)
			{
				_textSprite.text = val.ToString(textFormat);
				_textSprite.Commit();
			}
			active = true;
			return true;
		}
		else
		{
			if(active || !_everActive)
			{
				if(_textSprite != null)
				{
					// The final text is formatted from the float target.
					_textSprite.text = target.x.ToString(textFormat);
					_textSprite.Commit();
				}
				GotoTargetNode(obj, timer);
			}
		}
		
		return _shouldWeKeepThisNode;
	}

	bool isNodeTagged
	{
		get
		{
			return tag != string.Empty;
		}
	}

	bool _shouldWeKeepThisNode
	{
		get
		{
			return active || isNodeTagged;
		}
	}

	/// <summary>
	/// Has no duration: it waits until the timer reaches startTime, then reparents once.
	/// </summary>
	bool UpdateParent(GameObject obj, float timer)
	{
		if(startTime < 0 || timer < startTime)
		{
			active = true;
			return true;
		
		}

		if(active || !_everActive)
		{		
			obj.transform.parent = _targetParent;
			GotoTargetNode(obj, timer);
		}

		return _shouldWeKeepThisNode;
	}

	/// <summary>
	/// A timed wait whose only effect is starting its targets when the time is up.
	/// </summary>
	bool UpdateEmpty(GameObject obj, float timer)
	{
		float percent = duration > 0 ? (timer - startTime) / duration : 1;
		
		if(percent < 1.0)
		{
			active = true;
			return true;
		}
		else
		{
			if(active || !_everActive)
			{
				GotoTargetNode(obj, timer);
			}
		}
		
		return _shouldWeKeepThisNode;
	}

	/// <summary>
	/// Targets are handled in order, and each restarts on the same object at the current timer.
	/// Example: with [goto A loop=2, goto B], the first two finishes restart only A (loop 2, then
	/// 1, then 0), and the third skips A and restarts B.
	/// </summary>
	void GotoTargetNode(GameObject obj, float timer)
	{
		if(_destroy)
		{
			// Returns before clearing active, so no targets follow and the node still counts as
			// running.
			GameObject.Destroy(_owner != null ? _owner.gameObject : obj);
			return;
		}

		active = false;
		_everActive = true;

		if(targetNodes != null && startTime > -1f)
		{
			foreach(TargetNode targetNode in targetNodes)
			{
				// A counted goto that has run out is passed over, so the later gotos are reached.
				if(targetNode.loopCount > 0 && targetNode.loop == 0)
					continue;

				if(targetNode.node == null)
				{
					Utils.LogError("target node invalid:" + targetNode.tag + ": " + _XMLFile);
					continue;
				}
				if(targetNode.resetLoop)
				{
					if(targetNode.node.debug)
						Utils.LogError("reset node:" + targetNode.node.tag + ": " + _XMLFile);
					targetNode.node.ResetLoop();
				}
				else
				{
					if(targetNode.node.debug)
						Utils.LogError("goto node:" + targetNode.node.tag + ": " + _XMLFile);
					targetNode.node.Reset(obj, timer);
				
					if(targetNode.loopCount > 0)
					{
						if(targetNode.node.debug)
							Utils.LogError("loop node:" + targetNode.node.tag + " count:" + targetNode.loop + ": " + _XMLFile);
						targetNode.loop--;
						// A counted goto stops the walk, so the targets after it wait until its
						// count runs out.
						break;
					}
				}
			}
		}
	}
}
