/*
 * Static game helpers used across scenes: finding resource files, loading resource definitions
 * into the shared ResourceManager, pixel snapping and geometry math, popup scale animations, debug
 * drawing, store and suit lookups, and trial and purchase tracking. Most methods wrap shared
 * singletons such as ResourceManager, Savegame, Manager and the Utils instance that holds the
 * folder paths. The state kept here is the cached trial flag and three purchase-check flags.
 * notifyCheckForPurchase refreshes the trial flag and arms checkForPurchase. Its first run only
 * records whether the game is full; later runs react when that changes.
 */
using System;
using System.Text.RegularExpressions;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;

public partial class Utils : NSObject
{
	/// <summary>
	/// In this file it is assigned only from Guide.IsTrialMode inside notifyCheckForPurchase, and
	/// read through IsTrialMode, isLite and isFull; it is false until that first assignment.
	/// </summary>
	internal static bool _isTrialMode = false;
	/// <summary>
	/// Gates checkForPurchase so each arming gives at most one comparison; it starts true, so the
	/// first checkForPurchase call runs even without notifyCheckForPurchase.
	/// </summary>
	private static bool needsCheckForPurchase = true;
	/// <summary>
	/// Together with previousIsFull, this holds the full/trial baseline taken on the first check,
	/// which later checks compare against.
	/// </summary>
	private static bool gotPreviousIsFull = false;
	private static bool previousIsFull;

	#region Static methods
	
	public static string uniqueID()
	{
		return UUIDString();
	}
	
	/// <summary>
	/// For a missing .png path, a sibling with "pl" appended is also accepted (for example "a.png"
	/// becomes "a.pngpl"), resolved through CCFileUtils; other paths are checked as given.
	/// </summary>
	public static bool fileExistsAtPath(string path)
	{
		if(NSString.hasSuffix(path, ".png"))
			if(!NSFileManager.defaultManager().fileExistsAtPath(path))
			{
				string str = NSString.stringByAppendingString(path, "pl");
				str = CCFileUtils.fullPathFromRelativePath(str);
				return NSFileManager.defaultManager().fileExistsAtPath(str);
			}
			else
				return true;
		else
			return NSFileManager.defaultManager().fileExistsAtPath(path);
	}
	
	
	public static string sharedResourcePath(string res)
	{
		return Utils.sharedResourcePath(res, true);
	}
	/// <summary>
	/// Search order is the cache folder, then the documents folder, then the bundle through
	/// CCFileUtils, and at each place the plain name is tried before the name with "_b" appended.
	/// If nothing exists, the bundle path with "_b" is returned without a check, so callers must
	/// test existence themselves. With onlyLastPathComponent true, "dir/StoreData.plist" is
	/// searched as "StoreData.plist".
	/// </summary>
	public static string sharedResourcePath(string res, bool onlyLastPathComponent)
	{
		string path;
		string cacheFolderPath;
		string resultPath;
		
		path = onlyLastPathComponent ? NSString.lastPathComponent(res) : res;
		cacheFolderPath = Utils.cacheFolderPath();
		// init leaves the cache path null, so this step is skipped until something assigns it.
		if(cacheFolderPath != null)
		{
			resultPath = NSString.stringWithFormat("%@/%@",cacheFolderPath, path);
			if(NSFileManager.defaultManager().fileExistsAtPath(resultPath))
				return resultPath;
			
			resultPath = NSString.stringWithFormat("%@_b",resultPath);
			if(NSFileManager.defaultManager().fileExistsAtPath(resultPath))
				return resultPath;
		}
		resultPath = NSString.stringWithFormat("%@/%@", Utils.documentsFolderPath(), path);
		if(NSFileManager.defaultManager().fileExistsAtPath(resultPath))
			return resultPath;
		else
		{
			resultPath = NSString.stringWithFormat("%@_b",resultPath);
			if(NSFileManager.defaultManager().fileExistsAtPath(resultPath))
				return resultPath;
		}
		
		
		resultPath = CCFileUtils.fullPathFromRelativePath(path);
		if(NSFileManager.defaultManager().fileExistsAtPath(resultPath))
			return resultPath;
		else
		{
			resultPath = NSString.stringWithFormat("%@_b", resultPath);	
			resultPath = CCFileUtils.fullPathFromRelativePath(resultPath);	
		}
		
		return resultPath;
	}

	
	/// <summary>
	/// Converts each component to meters with LOCAL_TO_METER; B2Vec2ToPoint below converts back
	/// with METER_TO_LOCAL.
	/// </summary>
	private Microsoft.Xna.Framework.Vector2 CGPointTob2Vec2(CGPoint src)
	{
		
		Microsoft.Xna.Framework.Vector2 res = new Microsoft.Xna.Framework.Vector2();
		
		res.X = @global.LOCAL_TO_METER(src.x);
		res.Y = @global.LOCAL_TO_METER(src.y);
		
		return res;
	}

	private CGPoint B2Vec2ToPoint(Microsoft.Xna.Framework.Vector2 src)
	{
		return new CGPoint
		{
			x = @global.METER_TO_LOCAL(src.X),
			y = @global.METER_TO_LOCAL(src.Y)
		};
	}

	/// <summary>
	/// Returns the first count characters of a 26-tab string, giving an indentation prefix of count
	/// tabs.
	/// </summary>
	static public string tabString(int count)
	{
		return NSString.substringToIndex("\t\t\t\t\t\t\t\t\t\t" +
				"\t\t\t\t\t\t\t\t\t\t\t\t\t\t\t\t",
				count);
	}
	
	
	/// <summary>
	/// Every resource group is registered with createResources before processResources runs once at
	/// the end. customResources.plist goes through sharedResourcePath, so a cached or documents
	/// copy is preferred over the bundled one.
	/// </summary>
	public static void initResourceManager()
	{
		//save manager init
		Manager.sharedManager();
		
		//resources
		ResourceManager.sharedResourceManager().createResources("globalResources");
		ResourceManager.sharedResourceManager().createResources(Utils.sharedResourcePath("customResources.plist"));
		
		ResourceManager.sharedResourceManager().createResources("FullGame-Resources");
		ResourceManager.sharedResourceManager().createResources("LiteGame-Resources");
		ResourceManager.sharedResourceManager().createResources("CommonGame-Resources");
		ResourceManager.sharedResourceManager().createResources("IOS-Resources");
		
		ResourceManager.sharedResourceManager().processResources();
	}
	
	/// <summary>
	/// Does nothing when the dictionary or its "Resources" entry is null; otherwise that entry is
	/// registered and processed within this call.
	/// </summary>
	public static void loadLevelResourcesFromDictionary(NSDictionary dictionary)
	{
		
		if(dictionary != null)
		{
			ResourceManager resourceManager = ResourceManager.sharedResourceManager();
			NSDictionary resourcesDictionary = (NSDictionary)dictionary.objectForKey("Resources");
			if(resourcesDictionary != null)
			{
				resourceManager.createResourcesFromDictionary(resourcesDictionary);
				resourceManager.processResources();
			}
		}
	}
	
	/// <summary>
	/// Reads the plist and hands the result to loadLevelResourcesFromDictionary, which ignores a
	/// null dictionary.
	/// </summary>
	public static void loadLevelResourcesFromFile(string fileStr)
	{
		NSDictionary dictionary = Utils.dictionaryWithContentsOfFile(fileStr);
		
		Utils.loadLevelResourcesFromDictionary(dictionary);
	}
	
	/// <summary>
	/// Scans every registered resource and returns the name of the first FrameResource or
	/// ImageResource whose texture is == texture, or null if none matches. When several resources
	/// share a texture, whichever the dictionary enumerates first wins.
	/// </summary>
	public static string getResourceNameFromTexture(CCTexture2D texture)
	{
		NSMutableDictionary dictionary = ResourceManager.sharedResourceManager().Resources;
		foreach(Resource resource in dictionary.Values)
		{
			if((resource.isKindOfClass(typeof(FrameResource))
					&& texture == ((FrameResource)((object)resource)).texture())
				|| (resource.isKindOfClass(typeof(ImageResource))
					&& texture == ((ImageResource)((object)resource)).texture()))
			return resource.Name;
		}
		
		return null;
	}
	
	public static string getResourceNameFromSprite(CCSprite sprite)
	{
		return getResourceNameFromTexture(sprite.Texture);
	}
	
	/// <summary>
	/// Weighted random pick over the first count entries: index j is chosen with probability
	/// vector[j] divided by the total. Example: weights {1, 3} give total 4; a draw of 0.5 scales
	/// to 2.0, cumulative sums are 1 then 4, so index 1 is returned. The final return covers float
	/// rounding where no sum reaches the draw; with count 0 it gives -1.
	/// </summary>
	public static int randomizeWeightVector(float[] vector, int count)
	{
		
		float totalWeight = 0;
		int i;
		for(i = 0; i < count; i++)
		{
			totalWeight += vector[i];
		}
		
		float randomVal = @global.CCRANDOM_0_1() * totalWeight;
		float currentVal = 0;
		for(int j = 0; j < count; j++)
		{
			currentVal += vector[j];
			if(currentVal >= randomVal)
				return j;
		}
		
		return count - 1;
	}
	
	/// <summary>
	/// Returns the negated remainders of width*anchor.x and height*anchor.y modulo 2. Example: size
	/// 31x20 with anchor (0.5, 0.5) gives 15.5 mod 2 = 1.5 and 10 mod 2 = 0, so the result is
	/// (-1.5, 0).
	/// </summary>
	public static CGPoint computeOffsetIfOddSize(CGSize size, CGPoint anchorPoint)
	{
		float fx = StdC.fmodf(size.width * anchorPoint.x, 2);
		float fy = StdC.fmodf(size.height * anchorPoint.y, 2);
		return new CGPoint(-fx, -fy);
	}
	
	/// <summary>
	/// Rounds each coordinate half away from zero: the cast truncates toward zero, so 0.5 is added
	/// with the coordinate's sign first. Then 0.5 is added on each axis whose integer size is odd.
	/// Example: pos (2.4, -3.6) with size (5, 4) gives (2, -4), then (2.5, -4).
	/// </summary>
	public static CGPoint transformToPixelPosition(CGPoint pos, CGSize size)
	{
		CGPoint offset = new CGPoint(pos.x < 0 ? -0.5f : 0.5f, pos.y < 0 ? -0.5f : 0.5f);
		CGPoint res1 = new CGPoint((int)(pos.x + offset.x), (int)(pos.y + offset.y));
		
		CGPoint sizeOffset = new CGPoint((int)size.width % 2 == 1 ? 0.5f : 0.0f,(int)size.height % 2 == 1 ? 0.5f : 0.0f);
		
		CGPoint result = new CGPoint(res1.x + sizeOffset.x, res1.y + sizeOffset.y);
		return result;
	}
	
	/// <summary>
	/// Moves the node so its bottom-left corner (the origin offset by the anchor, in node space)
	/// falls on a whole world pixel. The corner is converted to world space and rounded, then
	/// converted back, and the difference from the original corner is added to node.Position. The
	/// node is changed in place, and the new position is returned.
	/// </summary>
	public static CGPoint roundToPixelPosition(CCNode node)
	{
		//Compute Position
		CGPoint nodePositionInWorld = new CGPoint(- node.ContentSize.width * node.AnchorPoint.x, - node.ContentSize.height * node.AnchorPoint.y);
		
		//Position in Normalized World, relative to corner
		CGPoint NodePositionNormalized = node.convertToWorldSpace( nodePositionInWorld );
		
		//Check if Position is negative
		CGPoint check = NodePositionNormalized;
		
		// Rounding works on absolute values so negative coordinates round away from zero like
		// positive ones; the signs are restored after the (int) cast.
		bool xIsNegative = check.x < 0;
		bool yIsNegative = check.y < 0;
		
		if(xIsNegative)
			check.x = -check.x;
		if(yIsNegative)
			check.y = -check.y;
		
		//Round World Position
		//round up to half
		CGPoint roundedWorldPosition = new CGPoint((int)(check.x + 0.5f), (int)(check.y + 0.5f));
			
		//Recovering Position if It was negative
		CGPoint negWolrdPosition = new CGPoint(xIsNegative ? -roundedWorldPosition.x : roundedWorldPosition.x, yIsNegative ? -roundedWorldPosition.y : roundedWorldPosition.y);
		
		//Transform it back to node space
		CGPoint localPixelPosition = node.convertToNodeSpace(negWolrdPosition );
		
		//sub Node Position from localPixelPosition
		CGPoint positionCorrector = NSObject.ccpSub(localPixelPosition, nodePositionInWorld);
		
		node.Position = NSObject.ccpAdd(positionCorrector, node.Position);
		
		return node.Position;
	}

	public static void addMessageBoxInAnimation(CCNode node, CCFiniteTimeAction action)
	{
		Utils.addMessageBoxInAnimation(node, action, true);
	}
	
	/// <summary>
	/// Pop-in sequence lasting 0.3 s in total: scale to 0.7 over 0.09 s (0.3 x 0.3), then an
	/// elastic ease to full scale over 0.21 s, then the caller's action. The trailing null ends the
	/// argument list of CCSequence.actions.
	/// </summary>
	public static CCActionInterval createMessageBoxInAnimationWithFinalAction(CCFiniteTimeAction action)
	{
		float timeFactor = 1;
		float animationDuration = 0.3f * timeFactor;
		float scaleIncreaseFactor = 0.3f;
		
		return CCSequence.actions(CCScaleTo.actionWithDuration(scaleIncreaseFactor * animationDuration, 0.7f)
								, CCEaseElastic.actionWithAction(CCScaleTo.actionWithDuration((1 - scaleIncreaseFactor) * animationDuration, 1), 0.4f)
								, action
								, null);
	}
	
	/// <summary>
	/// The "popupIn" sound starts at once, so it plays alongside the scale-in rather than after it.
	/// </summary>
	public static void addMessageBoxInAnimation(CCNode node, CCFiniteTimeAction action, bool playEffect)
	{
		if(playEffect)
			SoundUtils.sharedSoundUtils().playEffect("popupIn");
		
	    node.runAction(createMessageBoxInAnimationWithFinalAction(action));
	}
	
	public static void addMessageBoxOutAnimation(CCNode node, CCFiniteTimeAction action)
	{
		Utils.addMessageBoxOutAnimation(node, action, true);
	}
	
	/// <summary>
	/// Shrinks node to scale 0 over 0.3 s with a back-in ease, then runs action; the "popupOut"
	/// sound is scheduled 0.1 s later instead of playing at once.
	/// </summary>
	public static void addMessageBoxOutAnimation(CCNode node, CCFiniteTimeAction action, bool playEffect)
	{
		if(playEffect)
			SoundUtils.sharedSoundUtils().scheduleEffect("popupOut", 0.1f);
		
		CCActionInterval scaleAction = CCEaseBackIn.actionWithAction(CCScaleTo.actionWithDuration(0.3f, 0));
        node.runAction(CCSequence.actions(scaleAction, action, null));
	}
	
	
	/// <summary>
	/// Makes a new sprite on the same texture and copies the texture rect, position, anchor, scale,
	/// rotation, color, opacity, visibility and tag. It then adds it to the original's parent at
	/// the same z-order. Children and running actions are not copied. A null sprite returns null;
	/// otherwise sprite.Parent must be non-null.
	/// </summary>
	public static CCSprite cloneSprite(CCSprite sprite)
	{		
		if(sprite == null) {
			return null;
		}

		CCSprite result = CCSprite.spriteWithTexture(sprite.Texture);
		result.setTextureRectInPixels(sprite.TextureRect, sprite.TextureRectRotated, sprite.ContentSizeInPixels);
		result.Position = sprite.Position;
		result.AnchorPoint = sprite.AnchorPoint;
		result.ScaleX = sprite.ScaleX;
		result.ScaleY = sprite.ScaleY;
		result.Rotation = sprite.Rotation;
		result.Color = (ccColor3B)sprite.Color;
		result.Opacity = sprite.Opacity;
		result.Visible = sprite.Visible;
		result.Tag = sprite.Tag;
		sprite.Parent.addChild((CCNode)result, sprite.ZOrder);
		
		return result;
	}
	
	/// <summary>
	/// The method signature is looked up from target's class; no arguments are set on the
	/// invocation here.
	/// </summary>
	public static NSInvocation createInvocationforSelector(SEL selector, Object target)
	{
		NSMethodSignature methodSignature = target.@class().instanceMethodSignatureForSelector(selector);
		NSInvocation result = NSInvocation.invocationWithMethodSignature(methodSignature);
		result.setTarget(target);
		result.setSelector(selector);
		
		return result;
	}
	
	/// <summary>
	/// Result lies in [min, max): arc4random modulo the span, offset by min. Example: min 3 and max
	/// 7 give a value from 3 to 6; max must be greater than min.
	/// </summary>
	public static int randomIntBetween(int min, int max)
	{
		return (int)(StdC.arc4random() % (max-min)) + min;
	}
	
	public static bool isGameCenterAvailable()
	{
		return Manager.sharedManager().isGameCenterPossible();
	}
	
	/// <summary>
	/// The alert has one button and no delegate, so dismissing it calls nothing back; release right
	/// after show pairs with the init above.
	/// </summary>
	public static void showErrorDialog(string message)
	{
		UIAlertView alertView = new UIAlertView().init();
		alertView.setDelegate(null);
		alertView.setTitle("Error");
		alertView.setMessage(message);
		alertView.addButtonWithTitle("Ok");
		alertView.show();
		alertView.release();
	}
	
	/// <summary>
	/// The exact string "ShowMarketplaceReview" opens the Marketplace review task instead of being
	/// treated as a URL; every other value goes to UIApplication.openURL.
	/// </summary>
	public static void openURL(string url)
	{
		if (url == "ShowMarketplaceReview")
		{
			Microsoft.Phone.Tasks.MarketplaceReviewTask task = new Microsoft.Phone.Tasks.MarketplaceReviewTask();
			task.Show();
			return;
		}
		UIApplication.sharedApplication().openURL(NSURL.URLWithString(url));
	}
	
	/// <summary>
	/// Only the retina branch changes the rect: it halves the size with truncation and centres the
	/// rect on the origin, dropping the input origin (101x40 gives size 50x20 at (-25, -10)).
	/// isRetinaDisplay in this file returns false, so the input is returned unchanged.
	/// </summary>
	public static CGRect transformRectToUICoords(CGRect cocosRect)
	{
		if(Utils.isRetinaDisplay())
		{
			CGSize size = new CGSize((int)(cocosRect.size.width * 0.5f), (int)(cocosRect.size.height * 0.5f));
			CGRect result = new CGRect((int)(-size.width * 0.5f), (int)(-size.height * 0.5f), size.width, size.height);
			return result;
		}
		else
		{
			return cocosRect;
		}
	}
	
	/// <summary>
	/// Prefers CFBundleShortVersionString and falls back to CFBundleVersionString; returns null
	/// when neither key is present.
	/// </summary>
	public static string getBundleVersion()
	{
		string ret = (string)NSBundle.mainBundle().infoDictionary().objectForKey("CFBundleShortVersionString");//for result "2.0.1" or something like it
		if(ret == null)
			ret = (string)NSBundle.mainBundle().infoDictionary().objectForKey("CFBundleVersionString");
		return ret;
	}
	
	/// <summary>
	/// Produces "v&lt;short version&gt;-&lt;build number&gt; (?) &lt;build date&gt;", where the
	/// middle part is always "(?)".
	/// </summary>
	public static string getBuildString()
	{
		string ver = "(?)";
		
		string verStr = (string)NSBundle.mainBundle().infoDictionary().objectForKey("CFBundleShortVersionString");
		string buildNumber = (string)NSBundle.mainBundle().infoDictionary().objectForKey("CFBundleVersion");
		string buildTime = (string)NSBundle.mainBundle().infoDictionary().objectForKey("CFBuildDate");
		
		return NSString.stringWithFormat("v%@-%@ %@ %@",verStr, buildNumber, ver, buildTime);
	}
	
	public static string getBundleId()
	{
		return (string)NSBundle.mainBundle().infoDictionary().objectForKey("CFBundleIdentifier");
	}
	
	public static string createTransactionId(string transaction)
	{
		return transaction;
	}
	
	/// <summary>
	/// Scales an iPad-layout Y by IPTL(); off iPad with a top dock, 85 is subtracted first, so 300
	/// becomes (300 - 85) * IPTL(). isIPad in this file returns true, so the dock switch is not
	/// reached.
	/// </summary>
	public static float backgroundYToLocal(float ipadY, DockType dockType)
	{
		if (isIPad())
			return ipadY * @global.IPTL();
		else
			switch (dockType)
			{	
				case DockType.DockTypeTop:
				{
					float res = (ipadY - 85) * @global.IPTL();
					return res;
				}
				case DockType.DockTypeBottom:
				case DockType.DockTypeNone:
				default:	
					return ipadY * @global.IPTL();
			}
	}
	
	/// <summary>
	/// Depth first: every child's subtree is stopped before the node itself.
	/// </summary>
	public static void recursiveStopAllActionsForNode(CCNode node)
	{		
		foreach(CCNode childNode in (NSArray<CCNode>)node.Children)
		{
		       recursiveStopAllActionsForNode(childNode);
		}
		
		node.stopAllActions();
	}
	
	public static bool areInAppPurchasesAvailable()
	{
		return true;
	}
	
	public static bool isPlayingExternalMusic()
	{
		return false;
	}
	
	/// <summary>
	/// The save game is updated before the "nonConsumableProductPurchased" notification is posted,
	/// so listeners already see the purchased state; the product id is sent under "product".
	/// </summary>
	public static void processNonConsumablePurchase(string product)
	{
		Savegame.sharedSavegame().setNonConsumableProduct(product, NSNumber.numberWithInt(productState.productPurchased));
		NSNotificationCenter.defaultCenter().postNotificationName("nonConsumableProductPurchased", null, NSDictionary.dictionaryWithObject(product, "product"));
	}
	
	/// <summary>
	/// Same pattern as processNonConsumablePurchase, but it stores productSelected and posts
	/// "nonConsumableProductSelected".
	/// </summary>
	public static void processNonConsumableSelect(string product)
	{
		//'product' has been purchased: select product as current
		Savegame.sharedSavegame().setNonConsumableProduct(product, NSNumber.numberWithInt(productState.productSelected));
		NSNotificationCenter.defaultCenter().postNotificationName("nonConsumableProductSelected", null, NSDictionary.dictionaryWithObject(product, "product"));
	}
	
	/// <summary>
	/// Both folder paths come from the shared Utils instance. init sets the documents path to ""
	/// and the cache path to null, so until they are reassigned, sharedResourcePath builds
	/// documents paths such as "/StoreData.plist".
	/// </summary>
	public static string documentsFolderPath()
	{
		return sharedUtils()._documentsFolderPath;
	}
	
	public static string cacheFolderPath()
	{
		return sharedUtils()._cachesFolderPath;
	}
	
	/// <summary>
	/// Looks up "StoreData.plist_b" with onlyLastPathComponent false, so the name is used as given,
	/// and "_b" is appended again when it is missing. Returns false if the plist cannot be read.
	/// Otherwise it scans Characters.list from index 1, skipping entries with no cost or id. It
	/// returns true at the first entry with no save-game state whose cost is at most coinCount.
	/// Example: costs 500 and 900 at indexes 1 and 2, nothing owned and 600 coins give true at
	/// index 1.
	/// </summary>
	public static bool hasLockedCharacterForCoins(int coinCount)
	{
		string storeDataPath = sharedResourcePath("StoreData.plist_b", false);
		NSDictionary storeData = dictionaryWithContentsOfFile(storeDataPath);
		if(storeData == null)
			return false;
		
		NSDictionary characters = (NSDictionary)storeData.objectForKey("Characters");
		NSArray list = (NSArray)characters.objectForKey("list");
		int count = list.count();
		for(int i = 1; i < count; i++)
		{
			NSDictionary character = (NSDictionary)list.objectAtIndex(i);
			NSNumber cost = (NSNumber)character.objectForKey("cost");
			if(cost == null)
				continue;
			
			string productId = (string)character.objectForKey("id");
			if(productId == null)
				continue;
			
			NSNumber state = (NSNumber)Savegame.sharedSavegame().getNonConsumableProductState(productId);
			if(state == null)
			{
				int actualCost = productCost(cost.intValue(), "Characters");
				if(actualCost <= coinCount)
					return true;
			}
		}
		
		return false;
	}
	
	/// <summary>
	/// Returns startCost unchanged for every category.
	/// </summary>
	public static int productCost(int startCost, string category)
	{
		return startCost;
	}
	
	/// <summary>
	/// Splits on newlines and adds one label per non-empty line. Every line, blank or not, adds
	/// lineHeight to totalHeight: the last label height seen, or size before the first label.
	/// Placement starts at half of totalHeight and steps down by each label's own height only.
	/// Example: "A\n\nB" with labels 20 high gives height 60, with A at y 20 and B at y 0. The
	/// content size is the widest label by totalHeight.
	/// </summary>
	public static CCNode makeSimpleString(string @string, string font, float size)
	{
		NSArray lines = NSString.componentsSeparatedByString(@string, "\n");
		CCNode result = (CCNode)CCNode.node();
		float lineHeight = size;
		float totalHeight = 0;
		float maxWidth = 0;
		
		if(lines != null)
		{
			foreach(string line in lines)
			{
				if(line != null && !NSString.isEqualToString(line, ""))
				{
					CCLabelTTF label = CCLabelTTF.labelWithString(line, font, size);
					result.addChild(label);
					lineHeight = label.ContentSize.height;
					maxWidth = StdC.fmaxf(maxWidth, label.ContentSize.width);
				}
				totalHeight += lineHeight;
			}
		}
		
		float currentY = totalHeight * 0.5f;
		if(result.children() != null)
		{
			foreach(CCNode child in (NSArray<CCNode>)result.children())
			{
				child.Position = new CGPoint(0, currentY - child.ContentSize.height * 0.5f);
				currentY -= child.ContentSize.height;
			}
		}
		result.ContentSize = new CGSize(maxWidth, totalHeight);
		return result;
	}
	
	public static bool shouldGiveFreeCoins()
	{
		return false;
	}
	
	/// <summary>
	/// Parses space-separated "r g b" into the first three channels, leaving alpha as it was; a
	/// null string leaves color unchanged.
	/// </summary>
	public static void readColor(ref ccColor4B color, string str)
	{
		if(str != null)
		{
			NSArray components = NSString.componentsSeparatedByString(str, " ");
			color.r = (byte)components.objectAtIndex(0).intValue();
			color.g = (byte)components.objectAtIndex(1).intValue();
			color.b = (byte)components.objectAtIndex(2).intValue();
		}
	}
	
	/// <summary>
	/// retain keeps the node alive between removal and re-adding, and cleanup false leaves its
	/// actions and schedules running; the node must already have a parent.
	/// </summary>
	public static void changeNode(CCNode node, int newOrder)
	{
		node.retain();
		CCNode parent = node.Parent;
		node.removeFromParentAndCleanup(false);
		parent.addChild(node, newOrder);
		node.release();
	}
	
	/// <summary>
	/// Draws one line segment from startPos to target with the color's own alpha; unlike
	/// drawRectAt, the GL color is left set afterwards.
	/// </summary>
	public static void drawArrowAt(CGPoint startPos, CGPoint target, ccColor4B color)
	{
		NSObject.glColor4ub(color.r, color.g, color.b, color.a);
		NSObject.ccDrawLine(startPos, target);
	}
	
	public static void drawArrowAt(CGPoint startPos, CGPoint target, ccColor3B color)
	{
		NSObject.glColor4ub(color.r, color.g, color.b, 255);
		NSObject.ccDrawLine(startPos, target);
	}
	
	/// <summary>
	/// The GL point size becomes size * IPTL(), and both it and the color stay set after the call.
	/// </summary>
	public static void drawPointAt(CGPoint pos, float size, ccColor3B color)
	{
		NSObject.glColor4ub(color.r, color.g, color.b, 255);
		NSObject.glPointSize(size * @global.IPTL());
		NSObject.ccDrawPoint(pos);
	}
	
	/// <summary>
	/// Draws the outline of a rectangle centred on pos, then resets the GL color to opaque white.
	/// Example: pos (10, 10) and size (4, 2) give corners (8, 9) to (12, 11).
	/// </summary>
	public static void drawRectAt(CGPoint pos, CGSize size, ccColor3B color)
	{
		CGSize halfSize = size;
		halfSize.width = halfSize.width * 0.5f;
		halfSize.height = halfSize.height * 0.5f;
		
		CGPoint[] vertices = new CGPoint[]
		{
			new CGPoint(pos.x - halfSize.width, pos.y - halfSize.height),
			new CGPoint(pos.x - halfSize.width, pos.y + halfSize.height),
			new CGPoint(pos.x + halfSize.width, pos.y + halfSize.height),
			new CGPoint(pos.x + halfSize.width, pos.y - halfSize.height)
		};
		
		NSObject.glColor4ub(color.r, color.g, color.b, 255);
		NSObject.ccDrawPoly(vertices, 4, true);
		NSObject.glColor4ub(255, 255, 255, 255);
	}
	
	/// <summary>
	/// Uses CCRANDOM_0_1 as the lerp factor, giving a uniform float between min and max.
	/// </summary>
	public static float randomBetweenMin(float min, float max)
	{
		return lerp(min, max, @global.CCRANDOM_0_1());
	}
	
	/// <summary>
	/// Finds the crossing of the infinite lines p1-p2 and p3-p4 with the determinant formula, then
	/// rejects points outside either segment's x or y range. A zero denominator (parallel or
	/// collinear lines) returns false. oPoint is written only on success. Example: (0,0)-(2,2) and
	/// (0,2)-(2,0) give denominator -8, pre 0 and post -4, so x = -8 / -8 = 1 and y = 1.
	/// </summary>
	public static bool intersects(CGPoint p1, CGPoint p2, CGPoint p3, CGPoint p4, ref CGPoint oPoint)
	{
		float x1 = p1.x;
		float x2 = p2.x;
		float x3 = p3.x;
		float x4 = p4.x;
		float y1 = p1.y;
		float y2 = p2.y;
		float y3 = p3.y;
		float y4 = p4.y;
		
		float denominator = (x1 - x2) * (y3 - y4) - (y1 - y2) * (x3 - x4);
		if(denominator == 0)
			return false;
		
		float pre = x1 * y2 - y1 * x2;
		float post = x3 * y4 - y3 * x4;
		float x = (pre * (x3 - x4) - (x1 - x2) * post) / denominator;
		float y = (pre * (y3 - y4) - (y1 - y2) * post) / denominator;
		
		if(x < @global.MIN(x1, x2) || x > @global.MAX(x1, x2) || x < @global.MIN(x3, x4) || x > @global.MAX(x3, x4))
			return false;
		if(y < @global.MIN(y1, y2) || y > @global.MAX(y1, y2) || y < @global.MIN(y3, y4) || y > @global.MAX(y3, y4))
			return false;
		
		oPoint = new CGPoint(x, y);
		return true;
	}
	
	/// <summary>
	/// Treats the tagged label's current text as a format string and fills in val; if the tagged
	/// node is not a label, each direct label child is formatted instead. The template text is
	/// replaced, so a later call formats the already formatted text.
	/// </summary>
	public static void setIntValue(int val, MessageBox box, int tag)
	{
		CCNode node = box.Bg.getChildByTag(tag);
		if(node is CCLabelProtocol)
		{
			string formatted = NSString.stringWithFormat(((CCLabelProtocol)node).@string(), val);
			((CCLabelProtocol)node).setString(formatted);
		}
		else
		{
			foreach(CCNode child in (NSArray<CCNode>)node.Children)
			{
				if(child is CCLabelProtocol)
				{
					string labelString = ((CCLabelProtocol)child).@string();
					string labelFormatted = NSString.stringWithFormat(labelString, val);
					((CCLabelProtocol)child).setString(labelFormatted);
				}
			}
		}
	}
	
	/// <summary>
	/// Unmapped suit ids return null.
	/// </summary>
	public static string inGameSuitTextureNameFromSuitId(SuitId suitId)
	{
		switch (suitId) {
		default:
			return null;
		case SuitId.SuitOurSoldier:
			return "Guy";
		case SuitId.SuitIronOvercoat:
			return "Girl";
		case SuitId.SuitNeon:
			return "Neon";
		case SuitId.SuitMechSuit:
			return "Prototype_0";
		case SuitId.SuitGarbageMask:
			return "Cat";
		case SuitId.SuitBeautyBeast:
			return "Beast";
		case SuitId.SuitSlim:
			return "Chubby";
		case SuitId.SuitSoldierOfFortune:
			return "ChasingGuy";
		}
	}
	
	/// <summary>
	/// Example: SuitNeon gives "Menu_Neon".
	/// </summary>
	public static string menuSuitTextureNameFromSuitId(SuitId suitId) {
		return NSString.stringWithFormat("Menu_%@", Utils.inGameSuitTextureNameFromSuitId(suitId));
	}

	/// <summary>
	/// SuitGarbageMask and SuitBeautyBeast both give "BUY_BEAUTYBEAST"; SuitOurSoldier and any
	/// unlisted id fall to the default text.
	/// </summary>
	public static string suitNotificationFromSuitId(SuitId suitId)
	{
		switch (suitId)
		{
		case SuitId.SuitIronOvercoat:
			return "BUY_GIRL";
		case SuitId.SuitNeon:
			return "BUY_NEON";
		case SuitId.SuitMechSuit:
			return "BUY_MECH";
		case SuitId.SuitGarbageMask:
			return "BUY_BEAUTYBEAST";
		case SuitId.SuitBeautyBeast:
			return "BUY_BEAUTYBEAST";
		case SuitId.SuitSlim:
			return "BUY_SLIM";
		case SuitId.SuitSoldierOfFortune:
			return "BUY_TROOP";
		default:
			return "ERROR - unknown suit id given!";
		}
	}
	
	/// <summary>
	/// The suit id is sent as an int under "suitId", and no sender object is given.
	/// </summary>
	public static void notifySuitSelection(SuitId suitId)
	{
		NSDictionary dict = NSDictionary.dictionaryWithObject(NSNumber.numberWithInt((int)suitId), "suitId");
		NSNotificationCenter.defaultCenter().postNotificationName("suitChangeNotification", null, dict);
	}
	
	/// <summary>
	/// Only slots 1 and 2 can be locked. A slot is locked when the save game has not unlocked it
	/// and the player level is below the configured unlock level. Example: level 3 with
	/// UnlockSlot1Level 5 and slot 1 not unlocked gives true.
	/// </summary>
	public static bool doesPlayerLevelLockSlotWithNumber(int slotNumber)
	{
		var playerLevel = Savegame.sharedSavegame().PlayerLevel;
		GlobalVariables global = GlobalVariables.sharedGlobalVariables();
		Savegame savegame = Savegame.sharedSavegame();
		switch (slotNumber)
		{
		case 1:
			if (savegame.UnlockedSlot1)
				return false;
			return playerLevel < global.UnlockSlot1Level;
		case 2:
			if (savegame.UnlockedSlot2)
				return false;
			return playerLevel < global.UnlockSlot2Level;
		default:
			return false;
		}
	}
	
	/// <summary>
	/// CCLabelTTF.labelWithString takes alignment before lineBreakMode, the reverse of this
	/// method's parameter order.
	/// </summary>
	public static CCLabelTTF labelTTFWithString(string text, CGSize containerSize, UILineBreakMode lineBreakMode, UITextAlignment alignment, string fontName, float fontSize)
	{
		CGSize containerSizeInPixels = (containerSize); 
		CCLabelTTF result = CCLabelTTF.labelWithString(text, containerSizeInPixels, alignment, lineBreakMode, fontName, fontSize);
		return result;
	}
	
	/// <summary>
	/// Returns the cached flag rather than asking Guide, so it reflects the last
	/// notifyCheckForPurchase call.
	/// </summary>
	public static bool IsTrialMode
	{
		get
		{
			return _isTrialMode;
		}
	}
	
	public static bool isLite()
	{
		return IsTrialMode;
	}
	
	public static bool isFull()
	{
		return !IsTrialMode;
	}
	
	public static void doPurchaseFullGame()
	{
		Guide.ShowMarketplace(PlayerIndex.One);
	}
	
	/// <summary>
	/// Trial mode is checked first: it shows the promotional screen on nodeForPopup at z 9999 and
	/// returns false. Next, a pending XBoxLIVE title update shows the update message and returns
	/// false. Otherwise the call returns true.
	/// </summary>
	public static bool CheckCanPurchase(CCNode nodeForPopup)
	{
		if(IsTrialMode)
		{
			LitePromotinalScreen promotionalScreen = (LitePromotinalScreen)LitePromotinalScreen.promotionalScreenNoCountDown("Shop", false);
			nodeForPopup.addChild(promotionalScreen, 9999);
			return false;
		}
		if(XBoxLIVE.IsUpdateNeeded)
		{
			XBoxLIVE.DisplayTitleUpdateMessage();
			return false;
		}
		return true;
	}
	
	/// <summary>
	/// Refreshes the cached trial flag from Guide, re-arms the check and runs it at once with menu
	/// reload enabled.
	/// </summary>
	public static void notifyCheckForPurchase()
	{
		_isTrialMode = Guide.IsTrialMode;
		needsCheckForPurchase = true;
		checkForPurchase(true);
	}
	
	/// <summary>
	/// Runs at most once per arming. The first run only records the baseline, so starting the game
	/// in full mode does not count as a purchase. Later runs compare against it, and a change in
	/// either direction triggers the rest. That means a notification, a FlurryAPI session restarted
	/// with the new version suffix, a logged event, and an optional switch to the main menu. When
	/// the game is now full, the local player is also authenticated.
	/// </summary>
	public static void checkForPurchase(bool reloadMenuSceneIfPurchased = true)
	{
		if(!needsCheckForPurchase)
			return;
		needsCheckForPurchase = false;
		
		if(!gotPreviousIsFull)
		{
			previousIsFull = isFull();
			gotPreviousIsFull = true;
			return;
		}
		
		bool purchaseStateChanged = previousIsFull != isFull();
		previousIsFull = isFull();
		if(purchaseStateChanged)
		{
			NSNotificationCenter.defaultCenter().postNotificationName("PURCHASE_STATE_CHANGED", null);
			FlurryAPI.endSession();
			startFlurrySession();
			
			// Value comes before key, and the list ends with null, as dictionaryWithObjectsAndKeys
			// reads it.
			object[] parameters = { IsTrialMode ? "true" : "false", "IsTrialMode", null };
			FlurryAPI.logEvent("PURCHASE_STATE_CHANGED", NSDictionary.dictionaryWithObjectsAndKeys(parameters));
			
			if(reloadMenuSceneIfPurchased)
			{
				// Queued so the menu switch runs on the main thread, whichever thread calls
				// checkForPurchase.
				XnaTaskQueue.RunOnMainThread(new System.Action(() =>
				{
					Manager.sharedManager().MenuManager.switchToMainMenu();
				}));
			}
			
			if(isFull())
				Manager.sharedManager().authenticateLocalPlayer();
		}
	}
	
	public static void startFlurrySession()
	{
		string assemblyName = System.Reflection.Assembly.GetExecutingAssembly().FullName;
		string version = Regex.Match(assemblyName, "Version=([0-9\\.]+),").Groups[1].Value;
		string appVersion = version;
		if(Guide.IsTrialMode)
			appVersion += "-Trial";
		
		FlurryAPI.setAppVersion(appVersion);
		FlurryAPI.startSession(@global.FLURRY_API_KEY);
	}
	
	/// <summary>
	/// These device queries return fixed answers: never retina, always iPad, device code 10 and
	/// model "Windows", so callers always take the iPad, non-retina path.
	/// </summary>
	public static bool isRetinaDisplay()
	{
		return false;
	}
	
	public static bool isIPad()
	{
		return true;
	}
	
	public static uint detectDevice()
	{
		return 10u;
	}
	
	/// <summary>
	/// Width over height of the window size captured when the shared Utils instance was
	/// initialised.
	/// </summary>
	public static float winDimensionRatio()
	{
		return winSize().width / winSize().height;
	}
	
	public static string machineModel()
	{
		return "Windows";
	}
	
	/// <summary>
	/// Makes a new random GUID string on each call; uniqueID returns this value.
	/// </summary>
	public static string UUIDString()
	{
		return System.Guid.NewGuid().ToString();
	}
	
	public static NSDictionary dictionaryWithContentsOfFile(string file)
	{
		return NSDictionary.dictionaryWithContentsOfFile(file);
	}
	
	/// <summary>
	/// Only shrinks: scale is set when the ratio is between 0 and 1, that is when the text is wider
	/// than width. Narrower text and zero or negative widths leave Scale unchanged. Example: text
	/// 300 wide with width 240 gives 0.8. ContentSize is unscaled, so an earlier Scale is
	/// overwritten, not compounded.
	/// </summary>
	public static void FitTextToWidth(CCNode text, float width)
	{
		float scale = width / text.ContentSize.width;
		if(scale > 0 && scale < 1)
			text.Scale = scale;
	}
	
	/// <summary>
	/// The margin is scaled by IPTL() and removed from both sides; with IPTL() 1, a 400-wide
	/// container and margin 55 leave 290.
	/// </summary>
	public static void FitTextWidth(CCNode text, CCNode container, float margin)
	{
		margin *= @global.IPTL();
		float width = container.ContentSize.width - 2 * margin;
		FitTextToWidth(text, width);
	}
	
	/// <summary>
	/// Both button overloads fit TopContent, which must be a CCLabel, to the MenuItem width with a
	/// default margin of 55.
	/// </summary>
	public static void FitTextWidth(HexagonGenericButton button, float Margin = 55f)
	{
		FitTextWidth((CCLabel)button.TopContent, button.MenuItem, Margin);
	}
	
	public static void FitTextWidth(MonstersGenericButton button, float Margin = 55f)
	{
		FitTextWidth((CCLabel)button.TopContent, button.MenuItem, Margin);
	}
	
	#endregion
}
