/*
 * Checks the menu scene: name and host fields, promo codes, settings, the reward shop, the garage,
 * car customisation, challenges and key rebinding. Most tests change something through a menu
 * command or a component, reboot, and read the saved profile back through Data. The Restart helper
 * writes profile edits straight to disk before a reboot, so the start-up rules that grant rewards
 * and top up challenges run on the edited data.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class MenuTests : GameTest
{
    /// <summary>
    /// Looked up on every read, so after a reboot it returns the new profile instead of the one
    /// from before.
    /// </summary>
    static PlayerData Data
    {
        get { return Find<MasterManager>().playerData; }
    }


    [Fact]
    public void MainMenuChangesNameHostGameTypeAndModeAndKeepsThem()
    {
        GameHost.Boot();
        GameHost.Execute("MenuManager.ChangeUserName Ada");
        GameHost.Execute("MenuManager.ChangeHostAddr 127.0.0.5");
        GameHost.Execute("MenuManager.SetGameType 1");
        // Game type 1 maps to the mayhem race type.
        Assert.Equal(RandomRaceTrackV2.RaceType.mayhem, Find<MasterManager>().raceType);
        GameHost.Execute("MenuManager.JoinGame");
        Assert.False(Jaltevel.GameMaster.local_game);
        GameHost.Execute("MenuManager.HostlGame");
        Assert.True(Jaltevel.GameMaster.local_game);
        GameHost.Execute("MenuManager.Settings");
        Assert.True(Find<GameData>().settings.activeSelf);
        GameHost.Execute("MenuManager.Quit");
        Assert.True(Engine.quitting);

        GameHost.Boot();
        // The name and host address typed before the reboot are expected to reappear in the fields
        // after it.
        Assert.Equal(("Ada", "127.0.0.5"), (Find<MenuManager>().username.text, Find<MenuManager>().hostAddr.text));
    }

    [Theory]
    [InlineData("thunder", 4, 1)]
    [InlineData("sparrow", 4, 1)]
    [InlineData("glider", 5, 1)]
    [InlineData("ember", 0, 1)]
    [InlineData("partpack", -1, 14)]
    [InlineData("HardPoly", -1, 8)]
    [InlineData("HardPoly_2", -1, 20)]
    [InlineData("nothing", -1, 0)]
    public void PromoCodesAddTheirItemsAndCarCodesEquipAndShowTheCar(string code, int car, int added)
    {
        GameHost.Boot();
        GameHost.Execute("MenuManager.SubmitCode " + code);
        // The success panel shows only for codes that add items; the last case is an unknown code
        // that adds none.
        Assert.Equal(added > 0, Find<MenuManager>().success.activeSelf);
        GameHost.Boot();
        Assert.Equal(added, Data.items.Count);
        // A code without a car (-1) leaves car 0 shown and equipped. For example, glider gives 5,
        // so exactly customisation 5 is active and car_id is 5.
        int shown = car < 0 ? 0 : car;
        Assert.Equal(new[] { shown }, Enumerable.Range(0, Scenes.car_count).Where(i => Find<ShopManager>().carCustomization[i].gameObject.activeSelf));
        Assert.Equal(shown, Data.equiped.car_id);
    }

    [Fact]
    public void SettingsAreAppliedSavedAndShownOnTheNextStart()
    {
        GameHost.Boot();
        GameHost.Execute("MenuManager.Settings");
        GameData data = Find<GameData>();
        data.volume.value = 0.5f;
        Assert.True(data.masterMixer.GetFloat("MasterVolume", out float volume));
        // Mathf.Log is the natural log, so 0.5 maps to about -0.693 × 20 ≈ -13.863 on the mixer,
        // compared to three decimals.
        Assert.Equal(Mathf.Log(0.5f) * 20, volume, 3);
        data.resolution.GetComponent<Dropdown>().value = 1;
        data.quality.GetComponent<Dropdown>().value = 5;
        data.fullscreen.isOn = true;
        // Dropdown entry 1 is expected to apply 1280×720 at once, together with fullscreen and
        // quality 5.
        Assert.Equal((1280, 720, true, 5), (Screen.width, Screen.height, Screen.fullScreen, QualitySettings.GetQualityLevel()));
        data.debug.isOn = true;
        Assert.True(data.FPSCounter.activeSelf && data.LogDebug.activeSelf);
        data.rearView.isOn = false;
        data.radarView.isOn = false;
        GameHost.Execute("GameData.ToggleScreenshot true");
        data.scale.value = 3;
        Assert.Equal("75", data.scaleValue.text);
        // A mouse click is expected to close the settings panel.
        GameHost.Execute("press Mouse0");
        GameHost.Execute("release Mouse0");
        Assert.False(data.settings.activeSelf);

        GameHost.Boot();
        data = Find<GameData>();
        Assert.Equal((0.5f, 3f), (data.volume.value, data.scale.value));
        Assert.True(data.fullscreen.isOn && data.debug.isOn && data.gameSettings.screenshot);
        Assert.True(data.FPSCounter.activeSelf && data.LogDebug.activeSelf);
        Assert.False(data.rearView.isOn || data.radarView.isOn);
        Assert.Equal((1, 5), (data.resolution.GetComponent<Dropdown>().value, data.quality.GetComponent<Dropdown>().value));
        // Screen and quality are changed by hand so that SetSettings can be seen reapplying the
        // saved values.
        Screen.SetResolution(800, 600, false);
        QualitySettings.SetQualityLevel(0, true);
        GameHost.Execute("GameData.SetSettings");
        Assert.Equal((1280, 720, true, 5), (Screen.width, Screen.height, Screen.fullScreen, QualitySettings.GetQualityLevel()));
    }

    static Item[] ShopItems()
    {
        return Find<ShopManager>().item_holder.GetComponentsInChildren<Item>();
    }

    /// <summary>
    /// Stamps the login with the current Unix time in seconds, applies the edit, saves, then
    /// reboots so the next start reads the edited profile.
    /// </summary>
    static void Restart(System.Action<PlayerData> change)
    {
        Data.last_login = (int)System.DateTimeOffset.UtcNow.ToUnixTimeSeconds();
        change(Data);
        Data.Save();
        GameHost.Boot();
    }

    [Fact]
    public void PendingRewardsAreGrantedOnceThenRebuiltAndBoughtDeletedEquippedAndPreviewed()
    {
        GameHost.Boot();
        // Three pending rewards become three shop items on the next start; the pending count drops
        // to 0 and both rewards and total_rewards reach 3.
        Restart(d => d.next_rewards = 3);
        Assert.Equal(3, ShopItems().Length);
        Assert.True(Find<ShopManager>().new_reward.activeSelf);
        Assert.Equal((0, 3, 3), (Data.next_rewards, Data.rewards.Count, Data.total_rewards));
        string[] names = ShopItems().Select(i => i.id.text).ToArray();

        // A second start rebuilds the same items in the same order without granting them again,
        // and the new-reward badge stays hidden.
        GameHost.Boot();
        Item[] items = ShopItems();
        Assert.Equal(names, items.Select(i => i.id.text));
        Assert.Equal(3, Data.total_rewards);
        Assert.False(Find<ShopManager>().new_reward.activeSelf);

        // Buying moves one reward into items and counts a car and a delete; deleting another adds
        // a second delete.
        items[0].Buy();
        Assert.Equal((1, 2, 1, 1), (Data.items.Count, Data.rewards.Count, Data.total_cars, Data.total_delete));
        items[1].Delete();
        Assert.Equal(2, Data.total_delete);
        // Destroyed items leave the hierarchy only after the frame ends, so the count is read
        // after a short wait.
        GameHost.Execute("wait 0.1");
        Assert.Single(ShopItems());

        Item last = items[2];
        CarCustomization[] cars = Find<ShopManager>().carCustomization.ToArray();
        // Index of the car shown before the preview; ending the preview must bring back exactly
        // this one.
        int shown = System.Array.FindIndex(cars, c => c.gameObject.activeSelf);
        last.Preview();
        Assert.True(cars[last.car_id].gameObject.activeSelf);
        last.PreviewEnd();
        Assert.Equal(new[] { shown }, Enumerable.Range(0, cars.Length).Where(i => cars[i].gameObject.activeSelf));
        last.Equip();
        GameHost.Boot();
        Assert.Equal(last.car_id, Data.equiped.car_id);
        Assert.True(Find<ShopManager>().carCustomization[last.car_id].gameObject.activeSelf);
    }

    [Fact]
    public void RankAndLevelMilestonesGrantTheirCarsOnceAndRewardManagerShowsTwoItems()
    {
        GameHost.Boot();
        Assert.Equal(2, Find<RewardManager>().item_holder.GetComponentsInChildren<Item>().Length);
        // 10000 points and level 51 each cross a milestone once, granting cars 15 and 16 as preset
        // items. The reboot checks that they are not granted a second time.
        Restart(d => { d.total_points = 10000; d.level = 51; });
        Assert.Equal((1, 1), (Data.rank_reward, Data.level_reward));
        Assert.Equal(new[] { 15, 16 }, Data.rewards.Select(r => r.car_id));
        Assert.All(ShopItems(), i => Assert.Equal(Item.Kind.preset, i.kind));
        Assert.EndsWith("MENTU", ShopItems()[0].id.text);
        Assert.True(Find<ShopManager>().rank_reward.activeSelf && Find<ShopManager>().level_reward.activeSelf);
        GameHost.Boot();
        Assert.Equal(2, Data.rewards.Count);
    }

    [Fact]
    public void GarageHasASegmentPerCarAndPagesThroughTheOnesWithItems()
    {
        GameHost.Boot();
        GarageManager garage = Find<GarageManager>();
        // One segment per car, with headers numbered from 1.
        Assert.Equal(Enumerable.Range(1, Scenes.car_count).Select(i => "CAR " + i), garage.item_holder.Select(s => s.header.text));
        GameHost.Execute("MenuManager.SubmitCode partpack");
        GameHost.Execute("MenuManager.SubmitCode HardPoly_2");
        GameHost.Execute("GarageManager.Refresh");
        GameHost.Execute("GarageManager.Refresh");
        // Indices of the segments currently visible; paging is expected to show one at a time.
        int[] shown() => Enumerable.Range(0, Scenes.car_count).Where(i => garage.item_holder[i].gameObject.activeSelf).ToArray();
        // partpack puts 14 items on car 13 and HardPoly_2 puts 20 on car 17, matching the counts
        // in the promo code theory. Only these two segments take part in paging, and
        // GarageSegment.Next wraps from 17 back to 13.
        Assert.Equal(new[] { 13 }, shown());
        Assert.Equal((14, 20), (garage.item_holder[13].amount, garage.item_holder[17].amount));
        GameHost.Execute("GarageManager.Next");
        Assert.Equal(new[] { 17 }, shown());
        Assert.Equal(20, garage.item_holder[17].item_holder.GetComponentsInChildren<Item>().Length);
        GameHost.Execute("GarageSegment.Next");
        Assert.Equal(new[] { 13 }, shown());
        GameHost.Execute("GarageSegment.Previous");
        Assert.Equal(new[] { 17 }, shown());

        Item premium = garage.item_holder[17].item_holder.GetComponentInChildren<Item>();
        // A premium item shows its blocked marker instead of its button, and clicking it opens the
        // premium panel.
        Assert.True(premium.blocked.gameObject.activeSelf && !premium.button.gameObject.activeSelf);
        premium.Blocked();
        Assert.True(Find<MenuManager>().premium.activeSelf);

        // An owned loose part stays blocked after the frame it was imported in.
        Data.items.Add(new ItemData { car_id = 13, kind = Item.Kind.part_front, value = 2 });
        GameHost.Execute("GarageManager.Refresh");
        GameHost.Execute("wait 0.1");
        Item part = garage.item_holder[13].item_holder.GetComponentsInChildren<Item>().Single(i => i.kind == Item.Kind.part_front);
        Assert.True(part.blocked.gameObject.activeSelf && !part.button.gameObject.activeSelf);
    }

    [Fact]
    public void CarPartsAndColoursAreSetSavedRestoredHiddenAndShown()
    {
        GameHost.Boot();
        GameHost.Execute("MenuManager.SubmitCode glider");
        GameHost.Boot();
        CarCustomization car = Find<CarCustomization>();
        // The glider code equips car 5, which has no front, back or middle parts, so Hide and Show
        // act only on its base and effects.
        Assert.Equal(5, Find<ShopManager>().carCustomization.IndexOf(car));
        Assert.Empty(car.car_front.Concat(car.car_back).Concat(car.car_midle));
        car.Hide();
        Assert.False(car.car_base[10].activeSelf || car.effects.activeSelf);
        car.Show();
        Assert.True(car.car_base[10].activeSelf && car.effects.activeSelf);

        GameHost.Execute("MenuManager.SubmitCode partpack");
        GameHost.Execute("GarageManager.Refresh");
        GameHost.Execute("GarageManager.Next");
        // A wheel of car 13 leaves the glider's unset front, back and middle: car 13 shows, hides
        // and shows again its first part in each.
        Find<GarageManager>().item_holder[13].item_holder.GetComponentsInChildren<Item>().First(i => i.kind == Item.Kind.wheel).Equip();
        GameHost.Boot();
        car = Find<CarCustomization>();
        Assert.Equal(-1, Data.equiped.part_front);
        car.Hide();
        Assert.False(car.car_front[0].activeSelf || car.car_back[0].activeSelf || car.car_midle[0].activeSelf);
        car.Show();
        Assert.True(car.car_front[0].activeSelf && car.car_back[0].activeSelf && car.car_midle[0].activeSelf);

        GameHost.Execute("GarageManager.Refresh");
        GameHost.Execute("GarageManager.Next");
        // Equipping car 13's first garage item switches the shown customisation to car 13.
        Find<GarageManager>().item_holder[13].item_holder.GetComponentInChildren<Item>().Equip();
        car = Find<CarCustomization>();
        Assert.Equal(13, Find<ShopManager>().carCustomization.IndexOf(car));
        // From the checks below, the five arguments select front, back, middle, base and wheel: 1,
        // 2, 3, 4 and 5.
        car.SetPart(1, 2, 3, 4, 5);
        car.SavePart();
        // After a second SetPart only one front part is active, so setting parts replaces the ones
        // set before.
        car.SetPart(6, 6, 6, 6, 6);
        Assert.Equal(1, car.car_front.Count(p => p.activeSelf));
        car.RestorePart();
        // The restored wheels are new clones, checked a frame later through their child names.
        GameHost.Execute("wait 0.1");
        Assert.True(car.car_front[1].activeSelf && car.car_back[2].activeSelf && car.car_midle[3].activeSelf && car.car_base[4].activeSelf);
        Assert.False(car.car_base[6].activeSelf);
        Assert.All(car.wheel_base, w => Assert.Equal("wheel 5(Clone)", w.transform.GetChild(0).name));
        // The restored parts differ from the equipped set until SetParts applies the equipped one.
        Assert.False(car.isSet(Data.equiped));
        car.Hide();
        Assert.False(car.car_front[1].activeSelf || car.car_base[4].activeSelf || car.effects.activeSelf);
        car.Show();
        Assert.True(car.car_front[1].activeSelf && car.car_base[4].activeSelf && car.effects.activeSelf && !car.out_of_range);
        car.SetParts();
        Assert.True(car.isSet(Data.equiped));

        // The two calls together are expected to leave slot 1 with main 2 and alt 1, and slot 0's
        // alt at 0.
        car.SetColor(-1, 2);
        car.SetColor(1, -1, 1);
        Assert.Equal((2, 1, 0), (car.colors[1].main, car.colors[1].alt, car.colors[0].alt));
    }

    [Fact]
    public void ChallengesShowProgressAndOnlyAFinishedOneIsClaimed()
    {
        GameHost.Boot();
        ChallengeItem[] items = Object.FindObjectsOfType<ChallengeItem>();
        Assert.Equal(Data.challenges.Select(c => c.text), items.Select(i => i.label.text));
        Assert.All(items, i => Assert.Equal(0, i.progress.value));
        // Claiming an unfinished challenge changes nothing; at 100 progress the claim removes it
        // and grants a reward straight away, so next_rewards stays 0.
        items[1].Claim();
        Assert.Equal(3, Data.challenges.Count);
        items[0].challengeData.progress = 100;
        items[0].Claim();
        Assert.Equal((2, 1, 0, 1), (Data.challenges.Count, Data.total_challenges, Data.next_rewards, Data.rewards.Count));
        Assert.Single(ShopItems());
        items[1].Delete();
        GameHost.Execute("wait 0.1");
        Assert.Single(Object.FindObjectsOfType<ChallengeItem>());

        // A restart on the same day keeps the single remaining challenge instead of topping it up.
        Restart(d => { });
        Assert.Equal((1, 1, 1), (Data.challenges.Count, Data.total_challenges, Data.rewards.Count));
    }

    static UI_Controls[] Rows()
    {
        return Find<PlayerControls>().uic_holder.GetComponentsInChildren<UI_Controls>();
    }

    /// <summary>
    /// The button is selected first so that the mouse press and release reach it.
    /// </summary>
    static void Click(Button button)
    {
        button.Select();
        GameHost.Execute("press Mouse0");
        GameHost.Execute("release Mouse0");
    }

    /// <summary>
    /// Expects the prompt after the click, then presses the new key and waits 0.6 s for the rebind
    /// to settle.
    /// </summary>
    static void Rebind(Button button, string key)
    {
        Click(button);
        Assert.Equal("Replacing key", Find<PlayerControls>().change.text);
        GameHost.Execute("press " + key);
        GameHost.Execute("release " + key);
        GameHost.Execute("wait 0.6");
    }

    [Fact]
    public void AKeyIsRebound_EscapeCancels_AndSaveLoadResetWork()
    {
        GameHost.Boot();
        GameHost.Execute("MenuManager.Settings");
        PlayerControls controls = Find<PlayerControls>();
        Assert.Equal(controls.playerActions.Actions.Select(a => a.Name), Rows().Select(r => r.control_name.text));
        Assert.Equal(("Keyboard: W", "Controller: RightTrigger"), (Rows()[0].control_keyboard.text, Rows()[0].control_gamepad.text));
        Rebind(Rows()[0].change_keyboard, "K");
        // Escape cancels the rebind: row 1 keeps S and the prompt returns to "Controls".
        Rebind(Rows()[1].change_keyboard, "Escape");
        Assert.Equal(("Keyboard: K", "Keyboard: S", "Controls"), (Rows()[0].control_keyboard.text, Rows()[1].control_keyboard.text, controls.change.text));
        Click(controls.save);

        GameHost.Boot();
        GameHost.Execute("MenuManager.Settings");
        controls = Find<PlayerControls>();
        Assert.Equal("Keyboard: K", Rows()[0].control_keyboard.text);
        // Reset restores the default binding in both the action set and its row, and load brings
        // back the saved K.
        Click(controls.reset);
        Assert.Equal("Keyboard: W", controls.playerActions.Actions[0].Bindings[0].ToString());
        Assert.Equal("Keyboard: W", Rows()[0].control_keyboard.text);
        Click(controls.load);
        Assert.Equal("Keyboard: K", controls.playerActions.Actions[0].Bindings[0].ToString());
        Assert.Equal("Keyboard: K", Rows()[0].control_keyboard.text);
    }
}
