/*
 * Holds the game's tunable settings: physics values for grenades, crates, explosive crates and
 * explosions, per-world and per-character values read lazily from plist files, and coin layouts
 * parsed from dictionaries. Configuration is a lazily created, lock-guarded singleton that owns
 * one instance of each settings class. Its init builds the physics objects and the character
 * settings, while alloc also runs initGlobal to build the level settings. LevelConfiguration and
 * CharacterConfiguration cache each loaded plist dictionary by world or character number and fall
 * back to a default world or character when a key is not found. resetPhysics can put the physics
 * objects back to their defaults at any time.
 */
using System;

#region Assets/_clean/_scripts/_helpers/configuaration/CoinPatter.cs
/// <summary>
/// A coin layout: a list of coin grid positions plus X/Y pairs of minimum and maximum repeat
/// values, all filled once by initWithDictionary.
/// </summary>
public class CoinPattern : NSObject
{
	/// <summary>
	/// Extent of the layout, set in initWithDictionary to the larger of the declared sizeX/sizeY
	/// and the largest coin coordinate on each axis.
	/// </summary>
	protected CGSize _size;
	protected CGPoint _minRepeat;
	protected CGPoint _maxRepeat;
	
	public CGSize Size
	{
		get
		{
			return size();
		}
	}
	public CGSize size()
    {
        return _size;
    }
	
	public CGPoint MinRepeat
	{
		get
		{
			return minRepeat();
		}
	}
	public CGPoint minRepeat()
    {
        return _minRepeat;
    }
	
	public CGPoint MaxRepeat
	{
		get
		{
			return maxRepeat();
		}
	}
	public CGPoint maxRepeat()
    {
        return _maxRepeat;
    }
	
	/// <summary>
	/// Coin positions in the order they appear in the dictionary's coins array; filled by
	/// initWithDictionary and cleared in dealloc.
	/// </summary>
	std.vector<CGPoint> _coins = new std.vector<CGPoint>();

	/// <summary>
	/// Reads the integer entries minRepeatX/Y, maxRepeatX/Y and sizeX/Y, and the coins array, whose
	/// elements are dictionaries with x and y. Returns this even when the base init fails, and in
	/// that case nothing is read.
	/// </summary>
	public virtual object initWithDictionary(NSDictionary d)
	{
		if (base.init() != null)
		{
			// Values go through intValue, so any fractional entry in the dictionary is truncated
			// to a whole number.
			this._minRepeat = new CGPoint(((NSDictionary_Extentions.objectForKey<object>(d, "minRepeatX")) as NSNumber).intValue(), ((NSDictionary_Extentions.objectForKey<object>(d, "minRepeatY")) as NSNumber).intValue());
			this._maxRepeat = new CGPoint(((NSDictionary_Extentions.objectForKey<object>(d, "maxRepeatX")) as NSNumber).intValue(), ((NSDictionary_Extentions.objectForKey<object>(d, "maxRepeatY")) as NSNumber).intValue());
			var coins = NSMutableArray.arrayWithArray(NSDictionary_Extentions.objectForKey<object>(d, "coins") as NSArray);
			int sizeX = (NSDictionary_Extentions.objectForKey<object>(d, "sizeX") as NSNumber).intValue();
			int sizeY = (NSDictionary_Extentions.objectForKey<object>(d, "sizeY") as NSNumber).intValue();
			foreach (NSDictionary coin in coins)
			{
				int x = (NSDictionary_Extentions.objectForKey<object>(coin, "x") as NSNumber).intValue();
				int y = (NSDictionary_Extentions.objectForKey<object>(coin, "y") as NSNumber).intValue();
				var pos = new CGPoint(x, y);
				this._coins.push_back(pos);
				// Grows the size so every coin fits inside it. With sizeX 4 and coins at x 2 and
				// 7, the width ends as 7; a coin at a smaller x never shrinks it.
				if (x > sizeX) sizeX = x;
				if (y > sizeY) sizeY = y;
			}
			this._size = new CGSize(sizeX, sizeY);
		}
		return this;
	}
	
	public std.vector<CGPoint> coins()
	{
		return this._coins;
	}
	
	public override void dealloc()
	{
		this._coins.clear();
		base.dealloc();
	}
}
#endregion

#region Assets/_clean/_scripts/_helpers/configuaration/GrenadeConfiguaration.cs
/// <summary>
/// Body, throw, aim-arrow and explosion-timing values for the grenade. Every value starts from the
/// defaults in init; Radius is read-only, while the other exposed values have setters.
/// </summary>
public class GrenadeConfiguration : NSObject
{
	// Grenade
	protected int radius_;
	protected float friction_;
	protected float density_;
	protected float restitution_;
	protected float angularDamping_;
	
	// throw
	protected float throwTorque_;
	protected float throwImpulseR_;
	
	// arrow
	protected float arrowLengthMin_;
	protected float arrowLengthMax_;
	
	// explosion
	protected float explosionDelay_;
	
	protected float throwImpulseMin_;
	protected float throwImpulseMax_;
	
	public int Radius
	{
		get
		{
			return radius();
		}
	}
	public int radius()
    {
        return radius_;
    }
	
	public float Friction
	{
		get
		{
			return friction();
		}
		set
		{
			setFriction(value);
		}
	}
	public float friction()
    {
        return friction_;
    }
	public void setFriction(float friction_)
    {
        this.friction_ = friction_;
    }
	
	public float Density
	{
		get
		{
			return density();
		}
		set
		{
			setDensity(value);
		}
	}
	public float density()
    {
        return density_;
    }
	public void setDensity(float density_)
    {
        this.density_ = density_;
    }
	
	public float Restitution
	{
		get
		{
			return restitution();
		}
		set
		{
			setRestitution(value);
		}
	}
	public float restitution()
    {
        return restitution_;
    }
	public void setRestitution(float restitution_)
    {
        this.restitution_ = restitution_;
    }
	
	public float AngularDamping
	{
		get
		{
			return angularDamping();
		}
		set
		{
			setAngularDamping(value);
		}
	}
	public float angularDamping()
    {
        return angularDamping_;
    }
	public void setAngularDamping(float angularDamping_)
    {
        this.angularDamping_ = angularDamping_;
    }
	
	public float ThrowTorque
	{
		get
		{
			return throwTorque();
		}
		set
		{
			setThrowTorque(value);
		}
	}
	public float throwTorque()
    {
        return this.throwTorque_;
    }
	public void setThrowTorque(float throwTorque_)
    {
        this.throwTorque_ = throwTorque_;
    }
	
	public float ThrowImpulseR
	{
		get
		{
			return throwImpulseR();
		}
		set
		{
			setThrowImpulseR(value);
		}
	}
	public float throwImpulseR()
    {
        return throwImpulseR_;
    }
	public void setThrowImpulseR(float throwImpulseR_)
    {
        this.throwImpulseR_ = throwImpulseR_;
    }
	
	public float ArrowLengthMin
	{
		get
		{
			return arrowLengthMin();
		}
		set
		{
			setArrowLengthMin(value);
		}
	}
	public float arrowLengthMin()
    {
        return arrowLengthMin_;
    }
	public void setArrowLengthMin(float arrowLengthMin_)
    {
        this.arrowLengthMin_ = arrowLengthMin_;
    }
	
	public float ArrowLengthMax
	{
		get
		{
			return arrowLengthMax();
		}
		set
		{
			setArrowLengthMax(value);
		}
	}
	public float arrowLengthMax()
    {
        return arrowLengthMax_;
    }
	public void setArrowLengthMax(float arrowLengthMax_)
    {
        this.arrowLengthMax_ = arrowLengthMax_;
    }
	
	public float ExplosionDelay
	{
		get
		{
			return explosionDelay();
		}
		set
		{
			setExplosionDelay(value);
		}
	}
	public float explosionDelay()
    {
        return explosionDelay_;
    }
	public void setExplosionDelay(float explosionDelay_)
    {
        this.explosionDelay_ = explosionDelay_;
    }

	public override object init()
	{
		if (base.init() != null)
		{
			radius_ = 14;

			density_ = 1.11f;
			friction_ = 1.0f;
			restitution_ = 0.125f;
			angularDamping_ = 0.5f;
			
			throwTorque_ = -1;
			throwImpulseR_ = (float)(0.63);
			
			arrowLengthMin_ = @global.GAME_IPTL(117.0f);
			arrowLengthMax_ = @global.GAME_IPTL(258.0f);
			
			explosionDelay_ = 0f;
		}
		return this;
	}
}
#endregion

#region Assets/_clean/_scripts/_helpers/configuaration/CrateConfiguaration.cs
/// <summary>
/// Friction, density and restitution for plain crates; each property forwards to its getter and
/// setter pair.
/// </summary>
public class CrateConfiguration : NSObject
{
	protected float friction_;
	protected float density_;
	protected float restitution_;
	
	public float Friction
	{
		get
		{
			return friction();
		}
		set
		{
			setFriction(value);
		}
	}
	public float friction()
    {
        return friction_;
    }
	public void setFriction(float friction_)
    {
        this.friction_ = friction_;
    }
	
	public float Density
	{
		get
		{
			return density();
		}
		set
		{
			setDensity(value);
		}
	}
	public float density()
    {
        return density_;
    }
	public void setDensity(float density_)
    {
        this.density_ = density_;
    }
	
	public float Restitution
	{
		get
		{
			return restitution();
		}
		set
		{
			setRestitution(value);
		}
	}
	public float restitution()
    {
        return restitution_;
    }
	public void setRestitution(float restitution_)
    {
        this.restitution_ = restitution_;
    }
	
	public override object init()
	{
		if (base.init() != null)
		{
			friction_ = 0.9f;
			density_ = 1.0f;
			restitution_ = 0.2f;
		}

		return this;
	}
}
#endregion

#region Assets/_clean/_scripts/_helpers/configuaration/ExplosionConfiguaration.cs
/// <summary>
/// Radius, ray count, shrapnel count and impulse for explosions; all are readable and writable
/// after init sets their defaults.
/// </summary>
public class ExplosionConfiguration : NSObject
{
	protected int radius_;
	protected int rays_;
	protected int shrapnels_;
	protected float impulse_;
	
	public int Radius
	{
		get
		{
			return radius();
		}
		set
		{
			setRadius(value);
		}
	}
	public int radius()
    {
        return radius_;
    }
	public void setRadius(int radius_)
    {
        this.radius_ = radius_;
    }
	
	public int Rays
	{
		get
		{
			return rays();
		}
		set
		{
			setRays(value);
		}
	}
	public int rays()
    {
        return rays_;
    }
	public void setRays(int rays_)
    {
        this.rays_ = rays_;
    }
	
	public int Shrapnels
	{
		get
		{
			return shrapnels();
		}
		set
		{
			setShrapnels(value);
		}
	}
	public int shrapnels()
    {
        return shrapnels_;
    }
	public void setShrapnels(int shrapnels_)
    {
        this.shrapnels_ = shrapnels_;
    }
	
	public float Impulse
	{
		get
		{
			return impulse();
		}
		set
		{
			setImpulse(value);
		}
	}
	public float impulse()
    {
        return impulse_;
    }
	public void setImpulse(float impulse_)
    {
        this.impulse_ = impulse_;
    }
	
	public override object init()
	{
		if (base.init() != null)
		{
			radius_ = 5;
			rays_ = 360;
			shrapnels_ = 18;
			impulse_ = -1.15f;
		}

		return this;
	}
}
#endregion

#region Assets/_clean/_scripts/_helpers/configuaration/ExplosiveCrateConfiguaration.cs
/// <summary>
/// Body values for explosive crates. init gives them zero friction, against the plain crate's 0.9,
/// with the same density and restitution.
/// </summary>
public class ExplosiveCrateConfiguration
	: NSObject
{
	// Crate
	protected float friction_;
	protected float density_;
	protected float restitution_;
	
	protected int explosionRadius;
	protected float explosionImpulse;
	
	public float Friction
	{
		get
		{
			return friction();
		}
		set
		{
			setFriction(value);
		}
	}
	public float friction()
    {
        return friction_;
    }
	public void setFriction(float friction_)
    {
        this.friction_ = friction_;
    }
	
	public float Density
	{
		get
		{
			return density();
		}
		set
		{
			setDensity(value);
		}
	}
	public float density()
    {
        return density_;
    }
	public void setDensity(float density_)
    {
        this.density_ = density_;
    }
	
	public float Restitution
	{
		get
		{
			return restitution();
		}
		set
		{
			setRestitution(value);
		}
	}
	public float restitution()
    {
        return restitution_;
    }
	public void setRestitution(float restitution_)
    {
        this.restitution_ = restitution_;
    }
	
	public override object init()
	{
		if (base.init() != null)
		{
			friction_ = 0.0f;
			density_ = 1.0f;
			restitution_ = 0.2f;
		}

		return this;
	}
}
#endregion

#region Assets/_clean/_scripts/_helpers/configuaration/LevelConfiguration.cs
/// <summary>
/// Tracks the current world, serves per-world settings from worldsettings plist files cached by
/// world number, and keeps a sorted list of sprite frame names that is rebuilt whenever the world
/// changes.
/// </summary>
public class LevelConfiguration : NSObject
{
	protected World_ _currentWorld;
	/// <summary>
	/// Maps a world number to its loaded settings dictionary; an entry is added on the first lookup
	/// for that world and kept until dealloc.
	/// </summary>
	protected NSMutableDictionary<int, object> _worldConf;
	/// <summary>
	/// Frame names from the sprite batch node's plist plus extra sprite names not already present,
	/// kept sorted; rebuilt by setCurrentWorld.
	/// </summary>
	protected NSMutableArray _spriteNames;
	protected NSArray _extraSprites;
	public World_ CurrentWorld
	{
		get
		{
			return currentWorld();
		}
		set
		{
			setCurrentWorld(value);
		}
	}
	public World_ currentWorld()
    {
        return _currentWorld;
    }
	
	public NSArray SpriteNames
	{
		get
		{
			return spriteNames();
		}
	}
	public NSArray spriteNames()
    {
        return _spriteNames;
    }
	
	public override object init()
	{
		if (base.init() != null)
		{
			// The cache is retained here so that it lives until dealloc releases it.
			this._worldConf = (NSMutableDictionary<int, object>.dictionaryWithCapacity(3) as NSMutableDictionary<int, object>).retain() as NSMutableDictionary<int, object>;
			
			this._spriteNames = new NSMutableArray().initWithCapacity(15) as NSMutableArray;
			// The current world keeps its enum default until setCurrentWorld is called, so
			// spriteNames stays empty until then.
			this._extraSprites = null;
		}
		return this;
	}
	
	public override void dealloc()
	{
		@global.SAFE_RELEASE_VAR(ref _worldConf); // Will allso release all dictionaries
		@global.SAFE_RELEASE_VAR(ref _spriteNames);
		@global.SAFE_RELEASE_VAR(ref _extraSprites);
		base.dealloc();
	}

	/// <summary>
	/// On first use, loads worldsettings-N.plist for world w, where N is the world's integer value,
	/// and caches it. When the file can't be read it returns null and caches nothing, so the next
	/// call tries the load again. Otherwise it returns the value for key, which may itself be null.
	/// </summary>
	public object objectForKey(string key, World_ w) // id = NSDictionary
	{
		var dict = (_worldConf.objectForKey((int)w) as NSDictionary);
		if (dict == null)
		{
			string file = CCFileUtils.fullPathFromRelativePath(NSString.stringWithFormat("worldsettings-%d.plist", (int)w));
			dict = NSDictionary.dictionaryWithContentsOfFile(file);
			if (dict == null) return null;

			this._worldConf.setObject(dict, (int)w); // Stores the dict
		}
		
		return NSDictionary_Extentions.objectForKey<object>(dict, key);
	}
	/// <summary>
	/// Looks in the current world first and falls back to kMission1 when the key is absent or the
	/// current world's file is missing. When the current world is kMission1, the same lookup simply
	/// runs twice.
	/// </summary>
	public object objectForKey(string key)
	{
		var obj = objectForKey(key, this._currentWorld);
		if (obj == null)
		{
			return objectForKey(key, World_.kMission1);
		}
		
		return obj;
	}
	
	/// <summary>
	/// Switches world and rebuilds the sprite list in a fixed order: clear, force the batch node to
	/// reload, add every frame key from its plist, merge in extra names not yet present, then sort.
	/// The change is wrapped in an undo group, begun and ended under the same condition so the two
	/// calls stay paired.
	/// </summary>
	public void setCurrentWorld(World_ w)
    {
        if (@global.UNDO_MGR.isUndoing() == null || @global.UNDO_MGR.isRedoing() == null)
		{
			@global.UNDO_MGR.beginUndoGrouping();
		}
		
		this._currentWorld = w;

		this._spriteNames.removeAllObjects();
		
		// If no sprite-batch-node resource exists, the list is built from the extra sprites alone.
		FrameResource batchNode = (FrameResource) ResourceManager.sharedResourceManager().getResource("sprite-batch-node");
		if (batchNode != null)
		{
			batchNode.forceReload(); // Can take a while...
			
			var dict = NSDictionary.dictionaryWithContentsOfFile(batchNode.PathToPlist);		// Load dict for batchnode, to get the frames
			this._spriteNames.addObjectsFromArray((NSDictionary_Extentions.objectForKey<object>(dict, "frames") as NSDictionary).allKeys());
		}

		if (this._extraSprites != null && this._extraSprites != null)
		{
			foreach (string key in this._extraSprites)
			{
				if (this._spriteNames.containsObject(key) == false)
				{
					this._spriteNames.addObject(key);
				}
			}
		}

		// Sorts ascending with String.Compare, mapping its negative, positive or zero result onto
		// the three NSComparisonResult values; the third lambda argument and the context are
		// unused.
		this._spriteNames.sortUsingFunction((a, b, _) => 
		{ 
			int f = String.Compare(a as string, b as string);
			return (f < 0) ? NSComparisonResult.OrderedAscending : ((f > 0) ? NSComparisonResult.OrderedDescending : NSComparisonResult.OrderedSame); 
		}, null);

		if (@global.UNDO_MGR.isUndoing() == null || @global.UNDO_MGR.isRedoing() == null)
		{
			@global.UNDO_MGR.endUndoGrouping();
		}
    }
}
#endregion

#region Assets/_clean/_scripts/_helpers/configuaration/CharacterConfiguaration.cs
/// <summary>
/// Tracks the player's selected character, serves per-character settings from char-Config plist
/// files cached by character number, and follows selection changes posted as notifications.
/// </summary>
public class CharacterConfiguration : NSObject
{
	protected Character _currentCharacter;				// **** UserSelected character ****
	
	protected NSMutableDictionary<int, object> _characterConf;
	
	public Character CurrentCharacter
	{
		get
		{
			return currentCharacter();
		}
		set
		{
			setCurrentCharacter(value);
		}
	}
	public Character currentCharacter()
    {
        return _currentCharacter;
    }
	public void setCurrentCharacter(Character currentCharacter)
    {
        this._currentCharacter = currentCharacter;
    }

	/// <summary>
	/// Starts from Hambo, adopts the last activated character found in the savegame, and then
	/// registers for nonConsumableProductSelected so that userCharacterSelected runs on each later
	/// selection.
	/// </summary>
	public override object init()
	{
		if (base.init() != null)
		{
			this._characterConf = (NSMutableDictionary<int, object>.dictionaryWithCapacity(3) as NSMutableDictionary<int, object>).retain() as NSMutableDictionary<int, object>;
			
			// Set default Hambo
			CurrentCharacter = Character.kCHARACTER_Hambo;
			
			//Find last selected character
			for (int i = 0; i < (int)Character.kCHARACTER_MAX; i++)
			{
				// Because the loop overwrites on every match, the highest-numbered activated
				// character wins: with Char2 and Char5 activated, the current character becomes 5.
				NSNumber pstate = (NSNumber) Savegame.sharedSavegame().getNonConsumableProductState(NSString.stringWithFormat("Char%d", i));
				if (pstate.intValue() == (int)ProductState.kProduct_Activated)
				{
					CurrentCharacter = (Character)i;
				}
			}
			
			// Listen for change in character selection
			NSNotificationCenter.defaultCenter().addObserver(this, new SEL("userCharacterSelected"), "nonConsumableProductSelected", null);
		}
		return this;
	}
	
	public override void dealloc()
	{
		@global.SAFE_RELEASE_VAR(ref _characterConf); // Will allso release all dictionaries
		base.dealloc();
	}
	
	/// <summary>
	/// File numbers are one-based, so character 0 reads char1-Config.plist. A missing file returns
	/// null and is not cached, so later calls retry the load.
	/// </summary>
	public object objectForKey(string key, Character ch) // id = NSDictionary
	{
		var dict = (_characterConf.objectForKey((int)ch) as NSDictionary);
		if (dict == null)
		{
			string file = CCFileUtils.fullPathFromRelativePath(NSString.stringWithFormat("char%d-Config.plist", (int)ch + 1));
			dict = NSDictionary.dictionaryWithContentsOfFile(file);
			
			if (dict == null) return null;

			this._characterConf.setObject(dict, (int)ch); // Stores the dict
		}
		
		return NSDictionary_Extentions.objectForKey<object>(dict, key);
	}
	/// <summary>
	/// Falls back to Hambo's settings when the current character's file or key is missing.
	/// </summary>
	public object objectForKey(string key)
	{
		var obj = objectForKey(key, this._currentCharacter);
		if (obj == null)
		{
			return objectForKey(key, Character.kCHARACTER_Hambo);
		}
		
		return obj;
	}
	
	public int nrOfCharacters()
	{
		return (int)Character.kCHARACTER_MAX;
	}
	
	/// <summary>
	/// Expects the userInfo product to be Char followed by a number. For Char12, the substring from
	/// index 4 gives 12, which becomes the new character. Other products leave the selection
	/// unchanged, but character-atlas-1 is reloaded in either case.
	/// </summary>
	public void userCharacterSelected(NSNotification notification)
	{
		string product = (string)NSDictionary_Extentions.objectForKey<object>(notification.UserInfo, "product");
		
		// is of form "Char%d", so remove the "Char"
		if (NSString.hasPrefix(product, "Char"))
		{
			int n = NSString.substringFromIndex(product, 4).intValue();
			
			CurrentCharacter = (Character)n;
		}
		
		// One of the characters has been selected, so reload the atlas
		PlayerAtlasResource atlasResource = (PlayerAtlasResource)ResourceManager.sharedResourceManager().getResource("character-atlas-1");
		if (atlasResource != null)
		{
			atlasResource.reloadResource();
		}
	}
	
	/// <summary>
	/// Maps the current character to its name prefix. Any value not listed, such as kCHARACTER_MAX,
	/// yields Hambo, which is also the default character.
	/// </summary>
	public string characterPrefixString()
    {
		switch ((int)CurrentCharacter)
		{
			case (int)Character.kCHARACTER_Angry: return "Angry";
			case (int)Character.kCHARACTER_Beaver: return "Beaver";
			case (int)Character.kCHARACTER_Borat: return "Borat";
			case (int)Character.kCHARACTER_Emo: return "Emo";
			case (int)Character.kCHARACTER_Fragger: return "Fragger";
			case (int)Character.kCHARACTER_Gandalf: return "Gandalf";
			case (int)Character.kCHARACTER_Gravity: return "Gravity";
			case (int)Character.kCHARACTER_Hambo: return "Hambo";
			case (int)Character.kCHARACTER_Indiana: return "Indiana";
			case (int)Character.kCHARACTER_Knight: return "Knight";
			case (int)Character.kCHARACTER_Kratos: return "Kratos";
			case (int)Character.kCHARACTER_MIB: return "MIB";
			case (int)Character.kCHARACTER_Mohican: return "Mohican";
			case (int)Character.kCHARACTER_Monster: return "Monster";
			case (int)Character.kCHARACTER_Mummy: return "Mummy";
			case (int)Character.kCHARACTER_Ninja: return "Ninja";
			case (int)Character.kCHARACTER_Primitive: return "Primitive";
			case (int)Character.kCHARACTER_Ranger: return "Ranger";
			case (int)Character.kCHARACTER_Santa: return "Santa";
			case (int)Character.kCHARACTER_Spartan: return "Spartan";
			case (int)Character.kCHARACTER_Spock: return "Spock";
			case (int)Character.kCHARACTER_Terminator: return "Terminator";
			case (int)Character.kCHARACTER_Vader: return "Vader";
			case (int)Character.kCHARACTER_Viking: return "Viking";
			case (int)Character.kCHARACTER_Zombie: return "Zombie";
			default: return "Hambo";
		}
    }
}
#endregion

#region Assets/_clean/_scripts/_helpers/configuaration/Configuration.cs
public class Configuration
	: NSObject
{
	/// <summary>
	/// The one shared instance, created by alloc and cleared in dealloc.
	/// </summary>
	private static Configuration _global;
	
	// Physics
	protected string version;
	protected float gravity_;
	protected bool secretMode_; // Show debug mode
	
	// Levels
	protected LevelConfiguration level_;

	// Grenade
	protected GrenadeConfiguration grenade_;
	
	// Crate 
	protected CrateConfiguration crate_;
	
	// Explosive crate
	protected ExplosiveCrateConfiguration explosiveCrate_;

	// Explosion
	protected ExplosionConfiguration explosion_;
	
	// Characters
	protected CharacterConfiguration _character;
	
	public float Gravity
	{
		get
		{
			return gravity();
		}
		set
		{
			setGravity(value);
		}
	}
	public float gravity()
    {
        return gravity_;
    }
	public void setGravity(float gravity_)
    {
        this.gravity_ = gravity_;
    }
	
	public GrenadeConfiguration Grenade
	{
		get
		{
			return grenade();
		}
	}
	public GrenadeConfiguration grenade()
    {
        return grenade_;
    }

	public CrateConfiguration Crate
	{
		get
		{
			return crate();
		}
	}
	public CrateConfiguration crate()
    {
        return crate_;
    }

	public ExplosiveCrateConfiguration ExplosiveCrate
	{
		get
		{
			return explosiveCrate();
		}
	}
	public ExplosiveCrateConfiguration explosiveCrate()
    {
        return explosiveCrate_;
    }

	public ExplosionConfiguration Explosion
	{
		get
		{
			return explosion();
		}
	}
	public ExplosionConfiguration explosion()
    {
        return explosion_;
    }
	
	public LevelConfiguration Level
	{
		get
		{
			return level();
		}
	}
	public LevelConfiguration level()
    {
        return level_;
    }

	public bool SecretMode
	{
		get
		{
			return secretMode();
		}
		set
		{
			setSecretMode(value);
		}
	}
	public bool secretMode()
    {
        return secretMode_;
    }
	public void setSecretMode(bool secretMode_)
    {
        this.secretMode_ = secretMode_;
    }
	
	public CharacterConfiguration Character
	{
		get
		{
			return character();
		}
	}
	public CharacterConfiguration character()
    {
        return this._character;
    }
	
	/// <summary>
	/// Double-checked locking: the unlocked null test skips the lock once the instance exists, and
	/// the second test inside the lock stops two threads from both running alloc.
	/// </summary>
	public static Configuration @global()
	{
		if (_global == null)
		{
			bool syncLocked = false;
			System.Type syncClassType = null;
			try
			{
				System.Threading.Monitor.Enter(syncClassType = typeof(Configuration), ref syncLocked);
				if (_global == null)
				{
					alloc();
				}
			}
			finally
			{
				if (syncLocked)
				{
					System.Threading.Monitor.Exit(syncClassType);
				}
			}
			
			return _global;
		}
		else
		{
			return _global;
		}
	}
	
	public virtual void initGlobal()
	{
		this.level_ = new LevelConfiguration().init() as LevelConfiguration;
	}
	
	/// <summary>
	/// Under the class lock, creates and retains the singleton if it doesn't exist, then runs
	/// initGlobal. initGlobal runs on every call, so calling alloc again replaces the level
	/// settings with a new LevelConfiguration.
	/// </summary>
	public static object alloc()
	{
		bool syncLocked = false;
		System.Type syncClassType = null;
		try
		{
			System.Threading.Monitor.Enter(syncClassType = typeof(Configuration), ref syncLocked);

			if (_global == null)
			{
				_global = new Configuration().init().retain() as Configuration;
			}

			_global.initGlobal();
		}
		finally
		{
			if (syncLocked)
			{
				System.Threading.Monitor.Exit(syncClassType);
			}
		}
		return _global;
	}

	/// <summary>
	/// Releases any existing grenade, crate, explosive crate and explosion settings, then recreates
	/// each with its defaults and sets gravity back to -25. A reference taken to one of the old
	/// objects no longer reflects the current settings after this call.
	/// </summary>
	public void resetPhysics()
	{
		if (this.grenade_ != null)
		{
			this.grenade_.release();
		}

		if (this.crate_ != null)
		{
			this.crate_.release();
		}

		if (this.explosiveCrate_ != null)
		{
			this.explosiveCrate_.release();
		}

		if (this.explosion_ != null)
		{
			this.explosion_.release();
		}
		
		this.gravity_ = -25.0f;

		// Ball
		this.grenade_ = new GrenadeConfiguration().init() as GrenadeConfiguration;
		
		// Crate
		this.crate_ = new CrateConfiguration().init() as CrateConfiguration; 

		this.explosiveCrate_ = new ExplosiveCrateConfiguration().init() as ExplosiveCrateConfiguration;

		// Explosion
		this.explosion_ = new ExplosionConfiguration().init() as ExplosionConfiguration;
	}
	
	/// <summary>
	/// Builds the physics defaults through resetPhysics, whose null checks let it run with no
	/// earlier objects. It then turns secret mode off and creates the character settings; the level
	/// settings come later from initGlobal.
	/// </summary>
	public override object init()
	{
		if (base.init() != null)
		{
			resetPhysics();

			this.secretMode_ = false;
			
			this._character = new CharacterConfiguration().init() as CharacterConfiguration;
		}
		
		return this;
	}
	
	public override void dealloc()
	{
		// Clears the singleton reference first, so a later @global() call builds a fresh instance.
		_global = null;
		
		this.grenade_.release();
		this.crate_.release();
		this.explosiveCrate_.release();
		this.explosion_.release();
		this.level_.release();
		global::@global.SAFE_RELEASE_VAR(ref this._character);

		base.dealloc();
	}
}
#endregion
