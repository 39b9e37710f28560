/*
 * On release, a SelectChar button launches the selected mode and a TargetChar button steps the
 * chooser by intParam1, where 0 also launches the selected mode. NONE buttons do nothing, and
 * neither does any button whose isClickable is false.
 */
using UnityEngine;

public class ModeChooserButton : AbstractButtonScript {
	
	public enum ModeChooserButtonType{
		NONE,
		
		SelectChar,
		
		TargetChar,
	}
	
	public ModeChooserButtonType modeChooserType;
	public int intParam1;
	
	public override void ButtonDown () {
		
	}
	
	public override void ButtonUp () {
		if (isClickable) {
			switch (modeChooserType) {
			case ModeChooserButtonType.SelectChar:
				
				ModeChooser.instance.SelectMode(true);
				
				break;
			case ModeChooserButtonType.TargetChar:
				
				ModeChooser.instance.TargetDeltaMode(intParam1);
				
				break;
			default:
				break;
			}
		}
	}
}
