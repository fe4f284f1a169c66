/*
 * Maps each DLC offer to a zip package named after the offer GUID's default string form plus
 * ".zip", always located in the "Content" directory.
 */
using System;
using System.Windows;
using Microsoft.Xna.Framework;
using DLCFramework;

public class MyDLCManager : DLCManager
{
    public const int AssetIdCoins = 1;

    public MyDLCManager(Game game)
        : base(game)
    {
    }

    public override string GetPackageFileNameForOfferId(Guid offer_id)
    {
        return offer_id.ToString() + ".zip";
    }

    public override String GetPackageDirectoryForOfferId(Guid offer_id)
    {
        return "Content";
    }
}
