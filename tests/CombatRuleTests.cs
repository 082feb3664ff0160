using System;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The rules the combat jobs rest on, played in the example's level after New Game: Player1
/// (mounted on ogreMount), Knight, PortalGuardian (a sleeping enemy of 2 or more units) and the
/// player's summon GOLEM_mecanim. Expected values are worked out from the rules and the units'
/// stats as the scene sets them, so retuning the scene does not break the tests.
/// </summary>
public class CombatRuleTests : GameTest
{
    [Fact]
    public void Damage_goes_through_shield_then_defence_and_overflows_into_the_stack()
    {
        NewGame();
        CombatStats guardian = Get<CombatStats>("PortalGuardian");
        AIEnemy ai = guardian.GetComponent<AIEnemy>();
        float max = guardian.MaxHealth, physical = guardian.currentPhysicalDefence, magic = guardian.currentMagicDefence;
        int units = guardian.units;

        // The shield is capped at MaxShield (20%) of the whole stack.
        float cap = max * units * guardian.MaxShield;
        guardian.ChangeShield(cap + 50);
        Assert.Equal(cap, guardian.shield, 3);
        Assert.True(guardian.ShieldBar.gameObject.activeSelf);
        Assert.Same(ai.ShieldEffect, ai.HasEffect(EFFECTS.SHIELD));

        // Absorbed: health untouched.
        guardian.ChangeHealth(-(cap - 10), DAMAGETYPE.PHYSICAL);
        Assert.Equal(10f, guardian.shield, 3);
        Assert.Equal(max, guardian.Health);

        // The shield breaks; what gets through is reduced by the physical defence.
        float through = max / 2 / (1 - physical);
        guardian.ChangeHealth(-(10 + through), DAMAGETYPE.PHYSICAL);
        Assert.Equal(0f, guardian.shield);
        Assert.False(guardian.ShieldBar.gameObject.activeSelf);
        Assert.Null(ai.ShieldEffect);
        Assert.Null(ai.HasEffect(EFFECTS.SHIELD));
        Assert.Equal(max / 2, guardian.Health, 2);

        // After magic defence the hit is the top unit's half plus 10: one unit lost, 10 off the next.
        guardian.ChangeHealth(-(max / 2 + 10) / (1 - magic), DAMAGETYPE.MAGIC);
        Assert.Equal(units - 1, guardian.units);
        Assert.Equal(max - 10, guardian.Health, 2);
        Assert.Equal((units - 1).ToString(), guardian.UnitsLabel.text);

        // Mounted, the player keeps 1/(steed units + 1) of a hit: a steed of 3 units takes 3/4.
        CombatStats player = Get<CombatStats>("Player1");
        CombatStats ogre = Get<CombatStats>("ogreMount");
        Assert.True(player.tpc.mounted);
        ogre.ChangeUnits(3);
        float playerBefore = player.Health, ogreBefore = ogre.Health;
        player.ChangeHealth(-40, DAMAGETYPE.PHYSICAL);
        Assert.Equal(ogreBefore - 30 * (1 - ogre.currentPhysicalDefence), ogre.Health, 2);
        Assert.Equal(playerBefore - 10 * (1 - player.currentPhysicalDefence), player.Health, 2);

        // The health bar shows the top unit after the overflow.
        Assert.Equal((max - 10) / max, guardian.Healthbars.Single().value, 3);
    }

    [Fact]
    public void Death_pays_gold_and_experience_divided_by_difficulty_once_and_ends_combat()
    {
        NewGame("OnHard"); // rewards divided by 1.25
        CombatStats guardian = Get<CombatStats>("PortalGuardian");
        ThirdPersonControllercs player = Get<ThirdPersonControllercs>("Player1");
        CombatStats playerStats = player.GetComponent<CombatStats>();
        int gold0 = Inventory.Inv.Gold;
        float exp0 = playerStats.experience;
        guardian.ChangeHealth(-1, DAMAGETYPE.PHYSICAL);
        Assert.True(player.GetInCombat());

        // At death a unit is worth its health (clamped to -1) + 25 per melee and magic damage + 200
        // per defence; each roll is in [pool/12, pool/4) of the largest stack's worth.
        float worth = -1 + guardian.meleeDamage * 25 + guardian.magicDamgePerUnit * 25
            + guardian.basePhysicalDefence * 200 + guardian.base1MagicDefence * 200;
        float pool = guardian.OriginalUnits * worth;
        UnityEngine.Random.seed = 12345;
        int goldRoll = UnityEngine.Random.Range((int)(pool / 12), (int)(pool / 4));
        int expRoll = UnityEngine.Random.Range((int)(pool / 12), (int)(pool / 4));
        UnityEngine.Random.seed = 12345;
        guardian.ChangeHealth(-100000, DAMAGETYPE.PHYSICAL);

        int gold = (int)(goldRoll / 1.25f), exp = (int)(expRoll / 2 / 1.25f);
        Assert.Equal(gold0 + gold, Inventory.Inv.Gold);
        Assert.Equal(exp0 + exp, playerStats.experience);
        Assert.Contains("Gold +" + gold, Output.ToString());
        Assert.False(player.GetInCombat());

        // A dying enemy hit again pays nothing more.
        guardian.ChangeHealth(-100, DAMAGETYPE.PHYSICAL);
        Assert.Equal(gold0 + gold, Inventory.Inv.Gold);
        Assert.Equal(exp0 + exp, playerStats.experience);
    }

    [Fact]
    public void Experience_over_the_cap_gains_one_level_and_rescales_the_stats()
    {
        NewGame();
        CombatStats player = Get<CombatStats>("Player1");
        UISlider bar = Get<UISlider>("ExperienceBar");
        Assert.Equal(1, player.charLevel);

        // The cap is 200 * L * (L + 1): reaching 400 is not yet over it.
        player.AddExperience(400 - player.experience);
        Assert.Equal(1, player.charLevel);
        Assert.Equal(1f, bar.value);

        // Level 2: +33% a level on the base stats, floored (defences not floored).
        player.AddExperience(1);
        Assert.Equal(2, player.charLevel);
        Assert.Equal(401f / 1200f, bar.value, 5);
        Assert.Equal(Math.Floor(player.baseHealth * 1.66 + 1e-3), player.MaxHealth);
        Assert.Equal(Math.Floor(player.baseMagicDamge * 1.66 + 1e-3) * player.units, player.totalMagicDamage);
        Assert.Equal(player.basePhysicalDefence * 1.66, player.currentPhysicalDefence, 4);
        Assert.StartsWith("Level 2", Inventory.Inv.CharacterSheet.text);
        Assert.Contains(MasterAudio.played, p => p.name == "LevelUp");
        Assert.NotNull(player.transform.Find("LevelUpEffect(Clone)"));

        // Far over the next caps (1200, 2400) still gains only one level.
        player.AddExperience(5000);
        Assert.Equal(3, player.charLevel);
        Assert.Equal(1f, bar.value);
    }

    [Fact]
    public void Summons_stay_within_the_summoning_leadership()
    {
        NewGame();
        ThirdPersonControllercs player = Get<ThirdPersonControllercs>("Player1");
        CombatStats stats = player.GetComponent<CombatStats>();
        CombatStats prefab = stats.Summon.Single().GetComponent<CombatStats>();
        float cost = prefab.TotalLeadership, power = stats.totalMagicDamage, health = prefab.MaxHealth;
        Assert.InRange(stats.TotalSummoningLeadership, cost, 2 * cost - 1); // the scene: room for one

        // One request: the first cast summons a stack worth the magic power, the next ones are
        // refused (no room) and heal the summon instead, until it is full.
        player.DoNextAction(true, null, ACTIONS.SUMMON);
        Run("wait 4");
        CombatStats golem = Get<CombatStats>(prefab.name);
        Assert.Same(golem.gameObject, player.SummonedCreatures.Single());
        Assert.Same(player.gameObject, golem.Summoner);
        Assert.Contains(golem.gameObject, Party.party.Armies);
        Assert.Equal((int)(power / health) + 1, golem.units);
        Assert.Equal(health, golem.Health);
        Assert.Equal(ACTIONS.NONE, player.GetLastRequestedAction());

        // The leadership in use is what the summoned stacks are worth.
        Assert.Equal(golem.TotalLeadership, stats.CurrentLeadershipSummoned);

        // Levelled up until there is room for more: the next summon joins the same stack.
        for (int i = 0; i < 20 && stats.TotalSummoningLeadership < stats.CurrentLeadershipSummoned + cost; i++)
            stats.AddExperience(200 * stats.charLevel * (stats.charLevel + 1) + 1 - stats.experience);
        float pooled = stats.totalMagicDamage + golem.Health + (golem.units - 1) * health;
        player.DoNextAction(true, null, ACTIONS.SUMMON);
        Run("wait 0.7");
        Assert.Single(player.SummonedCreatures);
        Assert.Equal((int)(pooled / health) + 1, golem.units);
        Assert.Equal(golem.TotalLeadership, stats.CurrentLeadershipSummoned);
    }

    [Fact]
    public void Slow_and_shield_effects_expire_after_5_and_10_seconds()
    {
        NewGame();
        ThirdPersonControllercs knight = Get<ThirdPersonControllercs>("Knight");
        AIEnemy guardian = Get<AIEnemy>("PortalGuardian");
        CombatStats knightStats = knight.GetComponent<CombatStats>(), guardianStats = guardian.GetComponent<CombatStats>();
        knight.AddToEffectList(new EffectSlow());
        guardian.AddToEffectList(new EffectSlow());
        knightStats.ChangeShield(10);
        guardianStats.ChangeShield(10);

        Run("wait 4.8");
        Assert.NotNull(knight.HasEffect(EFFECTS.SLOW));
        Assert.NotNull(guardian.HasEffect(EFFECTS.SLOW));
        Run("wait 0.4");
        Assert.Null(knight.HasEffect(EFFECTS.SLOW));
        Assert.Null(guardian.HasEffect(EFFECTS.SLOW));
        Assert.Equal(10f, knightStats.shield);
        Assert.Equal(10f, guardianStats.shield);

        Run("wait 4.6");
        Assert.NotNull(knight.ShieldEffect);
        Assert.NotNull(guardian.ShieldEffect);
        Run("wait 0.4");
        Assert.Null(knight.ShieldEffect);
        Assert.Null(guardian.ShieldEffect);
        Assert.Null(knight.HasEffect(EFFECTS.SHIELD));
        Assert.Null(guardian.HasEffect(EFFECTS.SHIELD));
        Assert.Equal(0f, knightStats.shield);
        Assert.Equal(0f, guardianStats.shield);
        Assert.False(knightStats.ShieldBar.gameObject.activeSelf);
    }
}
