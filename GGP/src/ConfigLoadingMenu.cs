/*
 * Holds the state of a colour-layer settings screen: scroll menus for level, difficulty and world,
 * each paired with its selected item, plus grid and control buttons, scheme labels and the chosen
 * control and jump types.
 */
using SharpDX;
using SharpDX.Toolkit.Graphics;
using Microsoft.Xna.Framework;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using System.Windows;
using SharpDX.Toolkit;

using Point = SharpDX.Point;
using Matrix = SharpDX.Matrix;


/// <summary>
/// Debug screen that picks the level, difficulty, world and control settings before loading.
/// </summary>
public class ConfigLoadingMenu : CCColorLayer
{
	//members

	protected ScrollMenu _lvlMenu = null;
	protected ScrollMenu _diffMenu = null;
	protected ScrollMenu _worldMenu = null;

	/// <summary>
	/// Selections start null until the user picks an entry.
	/// </summary>
	protected CCMenuItemFont _selectedLvl = null;
	protected CCMenuItemFont _selectedDiff = null;
	protected CCMenuItemFont _selectedWorld = null;

	protected CCMenuItemFont _gridButton = null;
	protected MonstersGenericButton _controlButton;
	protected CCLabelTTF _controlScheme = null;
	protected CCLabelTTF _jumpScheme = null;

	/// <summary>
	/// With no initializer, both enum fields start at their zero value.
	/// </summary>
	protected ControlType _controlType;
	protected JumpType _jumpType;
}
