/*
 * Connects the DLC framework to the app delegate in two steps. ConstructDLC stores the title id
 * and detects a rehydrated launch. InitDLC registers the DLC game component, subscribes to its
 * events, and starts the purchase and transaction singletons.
 */
using System;
using System.IO.IsolatedStorage;
using System.Xml.Serialization;
using SharpDX;
using SharpDX.Toolkit.Graphics;
using Microsoft.Xna.Framework;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using System.Windows;
using DLCFramework;
using SharpDX.Toolkit;

using Point = SharpDX.Point;
using Matrix = SharpDX.Matrix;
public partial class GameIOSAppDelegate
{
        public void ConstructDLC(Int32 titleId, LaunchParameters launchParameters)
        {
            DLCManager.TitleId = titleId;

            // determine whether we were launched as a rehydrated session
            var isRehydrate = false;
            string sessionID;
            if (launchParameters.TryGetValue("SessionID", out sessionID))
            {
                // A launch counts as rehydrated only when the SessionID parameter exists and
                // starts with rehydrate_token. A missing key leaves the flag false.
                isRehydrate = sessionID.StartsWith(rehydrate_token);                
            }
           DLCStatesManager.Initialize(isRehydrate);
        }

        public void InitDLC(Microsoft.Xna.Framework.Game game)
        {
            // Adds the component to the game, then subscribes to the framework's events.
            game.Components.Add(new MyDLCManager(game));
            DLCManager.Instance.OffersChanged += DLCManager_OffersChanged;
            DLCManager.Instance.PurchaseHistoryChanged += Instance_PurchaseHistoryChanged;
            DLCManager.Instance.AssetBalancesChanged += Instance_AssetBalancesChanged;
            PurchaseCenter.Initialize();
            TransactionManager.sharedTransactionManager();
        }

        private void DLCManager_OffersChanged()
        {
            var haveValidOfferData = DLCManager.Instance.HaveValidOfferData;
        }

        private void Instance_PurchaseHistoryChanged()
        {
        }

        private void Instance_AssetBalancesChanged()
        {
        }
}
