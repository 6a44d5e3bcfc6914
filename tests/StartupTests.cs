using System.Linq;
using UnityEngine;
using Xunit;

public class StartupTests
{
    [Fact]
    public void Start_LoadsEveryBundleThenInitOpensTheStartWindow()
    {
        var gm = Game.Start();
        Assert.Equal(5, Host.Log.Count(l => l.message.StartsWith("AssetBundle loaded")));
        Assert.NotNull(UIRoot.Instance);
        Assert.NotNull(GameDataManager.Instance);
        Assert.NotNull(LanguageManager.Instance);
        Assert.True(Game.Window<Window_Start>(WindowName.Window_Start).gameObject.activeSelf);
    }
}
