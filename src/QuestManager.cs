/*
 * Holds the quest list and info texts, and drives quest progress and rewards. Start fills Quests
 * and Info and caches the labels it writes to. It then waits one frame before reading the player's
 * CombatStats. Other code calls ShowQuest to display a quest, KilledForQuest to count kills and
 * CompleteQuest to pay experience and gold once per quest. CompleteQuest also schedules hiding of
 * the completion message and may open the info screen. The single instance is reached through the
 * static qm.
 */
using UnityEngine;
using System.Collections;


public class QuestManager : MonoBehaviour {
	
	/// <summary>
	/// These are indices into Quests; TALK_TO_MOTHER_QUEST is the TalkToQuestNo that quest 1 names.
	/// </summary>
	const int TALK_TO_MOTHER_QUEST = 0;
	const int CLEAR_SEWER = 1;
	const int Save_the_Town = 2;
	GameObject partyGO;
	Party party;
	public GameObject InfoScreen;
	public UILabel InfoLabel;
	/// <summary>
	/// Set by the first Awake to run; later copies destroy themselves, so qm stays on the surviving
	/// manager.
	/// </summary>
	public static QuestManager qm; // Example: I can call QuestManager.qm.Quests[0].Title, to access the title.
	/// <summary>
	/// Holds one quest's text, reward and progress. ProgressKills counts up toward KillsRequired,
	/// and completed stops the reward from being paid twice. When TalkToQuestNo is 0 or more, it
	/// names another quest that showing this one completes. When openInfo is 0 or more, it names
	/// the Info entry shown on completion, and 0 also selects the delayed ending path in
	/// CompleteQuest. Both default to -1, meaning none.
	/// </summary>
	[System.Serializable]
	public class Quest {
		public string Title;
		public string QuestText;
		public string simpleQuestText;
		public int questNo;
		public GameObject SpawnToKill;
		public GameObject PersonToTalkTo;
		public bool completed;
		public int ProgressKills;
		public int KillsRequired;
		public float Exp;
		public int Gold;
		public int level = 1;
		public string SpawnName = string.Empty;
		public int TalkToQuestNo = -1;
		public int openInfo = -1;
		
		public Quest (string title)
		{
			Title = title;
		}
	}
	
	/// <summary>
	/// Thirty slots. FillQuests writes indices 0 to 26 by assigning fields on the existing elements
	/// rather than creating new Quest objects.
	/// </summary>
	public Quest[] Quests = new Quest[30];
	/// <summary>
	/// Long texts for the info screen, looked up by index from Quest.openInfo or OpenInfo; FillInfo
	/// sets indices 0 to 3.
	/// </summary>
	public string[] Info = new string[30];
	UILabel label;
	UILabel titleLabel;
	UILabel questCompleteMessage;
	/// <summary>
	/// Counts completion messages shown. Each TurnOffQuestMessage coroutine receives the count at
	/// its start and hides the message only if no later completion followed.
	/// </summary>
	int questMessagesShown = 0;
	UILabel theReward;
	UILabel questCount;
	UILabel simpleQuestText;
	GameObject QuestBox;
	GameObject QuestLabel;
	SelectionManager selectionManager;
	int numberAttacking = 0;
	UITableExtended resizeTable;
	/// <summary>
	/// Cached in Start after the one-frame wait; CompleteQuest uses it to add experience.
	/// </summary>
	CombatStats playerStats;
	// Use this for initialization
	
	void Awake(){
		// The first instance claims qm. Any later instance destroys its whole GameObject, not just
		// this component.
		if (qm == null) {
			qm = this;    
		} else if (qm!=this) {
			Destroy(gameObject);
		} 
	}
	
	/// <summary>
	/// Writes fixed data for quests 0 to 26 in order, using a running index i so each block's
	/// questNo matches its slot. Every block resets ProgressKills to 0 and sets KillsRequired, the
	/// rewards, TalkToQuestNo and openInfo. The completed flag is not touched here.
	/// </summary>
	void FillQuests()
	{
		int i= 0;
		Quest quest = Quests[i];
		quest.Title = "The Mother of All plans";
		
		quest.QuestText = "A witches mind is a fragile thing. Your mother has been accused of using dark sorcery, and has been locked away in a time spell to burn slowly for 100 years. No fast death for her! They must really hate her to do this.\nPeople can't tell a good witch from a bad one. 'Which is Which?' They would say. Which is also why we're called Witches.\n\nPress F1 for Keys/Help\nPress F2 for credits";
		quest.simpleQuestText = "Talk to your mother on the Hill";
		
		quest.questNo = i;
		quest.TalkToQuestNo = -1;
		quest.Exp = 30f;
		quest.Gold = 10;
		quest.openInfo = -1;
		quest.ProgressKills = 0;
		// This quest is not finished by kills: ShowQuest(1) sets its ProgressKills to 1 to meet
		// this requirement and then completes it.
		quest.KillsRequired = 1;

		i++;
		quest = Quests[i];
		quest.Title = "Clean the sewers!";
		quest.QuestText = "Rose! Can you hear me? I can use my magic to talk to you telepathically. I am your mother! You must free me! My skin has turned brown from the fire and soot... but trust me .. I AM your mother. I don't have much longer. To free me you will need to assault a castle far, far away, and destroy the spell that keeps me chained here. But first you will need to learn how to fight, how to raise an army big enough to defeat the creatures that dwell there.\n\n Across the waterway is a sewer. It is infested with undead, but I sense items of power within the chests inside. You need those items to grow in power!";
		quest.simpleQuestText = "Mummy stacks destroyed";
		quest.questNo = i;
		quest.ProgressKills = 0;
		quest.KillsRequired = 2;
		quest.openInfo = -1;
		// Showing this quest completes quest 0, paying its 30 Exp and 10 Gold if that quest is
		// still open.
		quest.TalkToQuestNo = TALK_TO_MOTHER_QUEST;
		quest.Exp = 200f;
		quest.Gold = 400;
		
		i++;
		quest = Quests[i];
		quest.Title = "Save the Town!";
		quest.QuestText = "Help Us! A necromancer has taken over the village. Our town is now infested with ghouls and zombies. The necormancer is located at the far end of the village. We can reward you for your trouble!\n\nMother: Rose! Necormancers are dangerous. You need to kill them first because if you don't, they will continue to raise ghouls and zombies.";
		quest.simpleQuestText = "Necormancer stack destroyed";
		quest.questNo = i;
		quest.TalkToQuestNo = -1;
		quest.ProgressKills = 0;
		quest.KillsRequired = 1;
		quest.Exp = 300f;
		quest.Gold = 500;
		quest.openInfo = -1;
		
		i++;
		quest = Quests[i];
		quest.Title = "Clear the path!";
		quest.QuestText = "Prince Uriel: Well done, you little witch! I was taken prisoner after they took over this village. My father may have imprisoned your mother, so I need to test your loyalty. Come here and kiss my... No Wait... I have a better idea. Follow the road and destroy any tre-ents blocking the way. \n Mother: Do as he says, we can betray him later. He might prove useful. His big sword is obvious compensating for something.";
		quest.simpleQuestText = "Tre-ent stacks destroyed";
		quest.questNo = i;
		quest.TalkToQuestNo = -1;
		quest.ProgressKills = 0;
		quest.KillsRequired = 3;
		quest.Exp = 350f;
		quest.Gold = 600;
		quest.openInfo = -1;
		
		
		i++;
		quest = Quests[i];
		quest.Title = "Ogre Camp";
		quest.QuestText = "The Ogres further along this road have taken my wagon! They are part of the Spider Clan who have invaded this land. They are being lead by a mistress of the dark and a cyclops. But first defeat the Ogres and I shall reward you handsomely. ";
		quest.simpleQuestText = "Ogre stacks destroyed";
		quest.questNo = i;
		quest.TalkToQuestNo = -1;
		quest.ProgressKills = 0;
		quest.KillsRequired = 3;
		quest.Exp = 400f;
		quest.Gold = 650;
		quest.openInfo = -1;
		
		
		i++;
		quest = Quests[i];
		quest.Title = "Thin the ranks";
		quest.QuestText = "There's a large army up ahead protecting the leaders. Your going to have to take them out! They have been rampaging around this land, attacking travellers and preparing for an invasion. ";
		quest.simpleQuestText = "Large army stacks destroyed";
		quest.questNo = i;
		quest.TalkToQuestNo = -1;
		quest.ProgressKills = 0;
		quest.KillsRequired = 3;
		quest.openInfo = -1;
		quest.Exp = 500f;
		quest.Gold = 1000;
		
		i++;
		quest = Quests[i];
		quest.Title = "Final Battle";
		quest.QuestText = "The mistress of the dark and cyclops are up ahead. Destroy them and we can reclaim this land as ours again.";
		quest.simpleQuestText = "Cyclops and Mistress destroyed";
		quest.questNo = i;
		quest.TalkToQuestNo = -1;
		quest.ProgressKills = 0;
		quest.KillsRequired = 2;
		quest.openInfo = -1;
		quest.Exp = 600f;
		quest.Gold = 1200;
		
		
		
		i++;
		quest = Quests[i];
		quest.Title = "Ground the Wyverns";
		quest.QuestText = "Prince Urial has been captured by a Giant Wyvern! The wyvern confused him for a princess and is holding him hostage. The king has decree that anyone who rescues him will have his hand in marriage. But first we must clear the skys of danger. Slay some wyverns.\n Mother: If you marry him we can greatly increase our leadership. I know you don't want to marry him, it would be a ... marriage of convenience only.";
		quest.simpleQuestText = "Slay Wyverns";
		quest.questNo = i;
		quest.TalkToQuestNo = -1;
		quest.ProgressKills = 0;
		quest.KillsRequired = 3;
		quest.Exp = 700f;
		quest.Gold = 1400;
		quest.openInfo = -1;
		
		i++;
		quest = Quests[i];
		quest.Title = "Make her Mitresses of the Staying Dead";
		quest.QuestText = "Mitresses of the dark are back again. They control the bridge and the gate to the city. Only by destroying them can you enter the city.";
		quest.simpleQuestText = "Mitress of the Dark Slain";
		quest.questNo = i;
		quest.TalkToQuestNo = -1;
		quest.ProgressKills = 0;
		quest.KillsRequired = 2;
		quest.Exp = 800f;
		quest.Gold = 2000;
		quest.openInfo = -1;
		
		i++;
		quest = Quests[i];
		quest.Title = "Somebody's goto clean up this town.";
		quest.QuestText = "Looks like someone has let a horde of undead into the village. umm... I think it would be better if there were less of them. They kinda smell .. Yeah worse than me.I can gives you money if you's likes ?";
		quest.simpleQuestText = "Enemy stacks Slain";
		quest.questNo = i;
		quest.TalkToQuestNo = -1;
		quest.ProgressKills = 0;
		quest.KillsRequired = 6;
		quest.Exp = 900f;
		quest.Gold = 2100;
		quest.openInfo = -1;
		
		i++;
		quest = Quests[i];
		quest.Title = "The Wyvern and the Prince..ss";
		quest.QuestText = "The wyvern has the prince. He think the prince is a girl and thinks that noble 'knights' will come and rescue him. Tasty knights, that is.";
		quest.simpleQuestText = "Wyvern Slain";
		quest.questNo = i;
		quest.TalkToQuestNo = -1;
		quest.ProgressKills = 0;
		quest.KillsRequired = 6;
		quest.Exp = 1600f;
		quest.Gold = 3000;
		quest.openInfo = -1;
		
		
		i++;
		quest = Quests[i];
		quest.Title = "Wyvern End";
		quest.QuestText = "After you slay the wyvern, jump in this portal to the King's palace. From there we can get married!";
		quest.simpleQuestText = "Wyvern Slain";
		quest.questNo = i;
		quest.TalkToQuestNo = -1;
		quest.ProgressKills = 0;
		// With zero required kills, the first KilledForQuest call gives 1 >= 0 and completes it;
		// showing quest 12 also completes it through TalkToQuestNo.
		quest.KillsRequired = 0;
		quest.Exp = 500f;
		quest.Gold = 1000;
		quest.openInfo = -1;
		
		i++;
		quest = Quests[i];
		quest.Title = "Betrayal in the snow";
		quest.QuestText = "Looks like we've been betrayed m'lady. Prince Urial has transported us deep into a land called Snow's White Heart. This is a very hostile land, we're gonna need every soldier we've got to get out of here. The good news is that there is a portal to the castle that magically holds your mother captive. But first things first - The Cyclops have organised large armies to kill you. Destroy 3 special stacks of cyclops to complete this quest";
		quest.simpleQuestText = "Slay Cyclops";
		quest.questNo = i;
		// Showing this quest completes quest 11 if it is still open.
		quest.TalkToQuestNo = 11;
		quest.ProgressKills = 0;
		quest.KillsRequired = 3;
		quest.Exp = 1500f;
		quest.Gold = 2500;
		quest.openInfo = -1;
		
		i++;
		quest = Quests[i];
		quest.Title = "Large Armies on the Ridge";
		quest.QuestText = "A large number of units have taken position on the ridge. There a shop seller caught up there, and I need her to be able to get through this pass so she can deliver food supplies to the village. ";
		quest.simpleQuestText = "Slay Large stacks";
		quest.questNo = i;
		quest.TalkToQuestNo = -1;
		quest.ProgressKills = 0;
		quest.KillsRequired = 3;
		quest.Exp = 2000f;
		quest.Gold = 4500;
		quest.openInfo = -1;
		
		i++;
		quest = Quests[i];
		quest.Title = "Eye of the Beholder";
		quest.QuestText = "A Giant Beholder has blocked the path up the mountain! It is very powerful so be careful. I can see many, many body around this area so it must have being preying on traveller for quite some time. Slay him and get revenge for all those that have fallen! ";
		quest.simpleQuestText = "Slay Large stacks";
		quest.questNo = i;
		quest.TalkToQuestNo = -1;
		quest.ProgressKills = 0;
		quest.KillsRequired = 1;
		quest.Exp = 2000f;
		quest.Gold = 4500;
		quest.openInfo = -1;
		
		i++;
		quest = Quests[i];
		quest.Title = "A large stack of Mistesses hold the Path";
		quest.QuestText = "At the top of the path a large stack of Mistresses hold the path against all that dare cross it. Defeat these evil obominations so that others may safely pass!";
		quest.simpleQuestText = "Slay Large stacks";
		quest.questNo = i;
		quest.TalkToQuestNo = -1;
		quest.ProgressKills = 0;
		quest.KillsRequired = 1;
		quest.Exp = 2000f;
		quest.Gold = 4500;
		quest.openInfo = -1;
		
		i++;
		quest = Quests[i];
		quest.Title = "A Traveller Trapped";
		quest.QuestText = "Psst! A traveller has escaped up this path, I've been sent to get help. She is being harassed by a large stack of monsters. Kill the monsters and get your reward!";
		quest.simpleQuestText = "Slay large stack of monsters";
		quest.questNo = i;
		quest.TalkToQuestNo = -1;
		quest.ProgressKills = 0;
		quest.KillsRequired = 1;
		quest.Exp = 2000f;
		quest.Gold = 4500;
		quest.openInfo = -1;

		i++;
		quest = Quests[i];
		quest.Title = "Aladins Cave";
		quest.QuestText = "There is a small cave up ahead fiercely guarded by a number of armies. Defeat the guards and take the reward within!";
		quest.simpleQuestText = "Guards defeated";
		quest.questNo = i;
		quest.TalkToQuestNo = -1;
		quest.ProgressKills = 0;
		quest.KillsRequired = 3;
		quest.Exp = 2000f;
		quest.Gold = 4500;
		quest.openInfo = -1;
		
		i++;
		quest = Quests[i];
		quest.Title = "No more eyes";
		quest.QuestText = "This beholder ahead holds the key to the portal. The portal will lead you to Castle Long Bridge, the place that uses it's magical powers to hold your mother captive. \nMother: Yes defeat the abomination Rose! Soon I will be free and we can be together again.";
		quest.simpleQuestText = "Beholder defeated";
		quest.questNo = i;
		quest.TalkToQuestNo = -1;
		quest.ProgressKills = 0;
		quest.KillsRequired = 1;
		quest.Exp = 4000f;
		quest.Gold = 10000;
		quest.openInfo = -1;
		
		i++;
		quest = Quests[i];
		quest.Title = "Bridging the Gap";
		quest.QuestText = "To enter into the castle you will need to traverse the shallow lake, then cross the heavily guarded bridge. Many perils await you on your journey. Go down the small path off this mountain, then follow the water to the bridge. At the bottom of this hill are 3 stacks of Mistresses. Your task is to Desroy them!  ";
		quest.simpleQuestText = "Mistresses downed";
		quest.questNo = i;
		quest.TalkToQuestNo = -1;
		quest.ProgressKills = 0;
		quest.KillsRequired = 3;
		quest.Exp = 4000f;
		quest.Gold = 10000;
		quest.openInfo = -1;
		
		i++;
		quest = Quests[i];
		quest.Title = "Death is in the Eye of the Beholder";
		quest.QuestText = "Ahead there is a giant beholder. These terible creature prey on the weak. Destroying the Giant ones will be a boon for peace everywhere. ";
		quest.simpleQuestText = "Beholders Downed";
		quest.questNo = i;
		quest.TalkToQuestNo = -1;
		quest.ProgressKills = 0;
		quest.KillsRequired = 1;
		quest.Exp = 4000f;
		quest.Gold = 10000;
		quest.openInfo = -1;
		
		
		i++;
		quest = Quests[i];
		quest.Title = "Getting close to the end";
		quest.QuestText = "Ahead there is another giant beholder stack. They're getting more numerous as we get closer to the Castle. ";
		quest.simpleQuestText = "Beholders Downed";
		quest.questNo = i;
		quest.TalkToQuestNo = -1;
		quest.ProgressKills = 0;
		quest.KillsRequired = 1;
		quest.Exp = 4000f;
		quest.Gold = 10000;
		quest.openInfo = -1;
		
		i++;
		quest = Quests[i];
		quest.Title = "Vanguard of the castle";
		quest.QuestText = "On top of the hill beside the castle lies a vanguard of troop shooting down anyone or anything that comes here. Go up the mountain and destroy these troops. Remember though, you will need to cross the bridge to get into the castle.";
		quest.simpleQuestText = "Vanguard annihilated";
		quest.questNo = i;
		quest.TalkToQuestNo = -1;
		quest.ProgressKills = 0;
		quest.KillsRequired = 4;
		quest.Exp = 4000f;
		quest.Gold = 10000;
		quest.openInfo = -1;
		
		
		i++;
		quest = Quests[i];
		quest.Title = "The last of the Giant Beholders";
		quest.QuestText = "Guarding the entrance to the Bridge lies the last of the giant beholders. Slay them, and rid the world of these monstrosities for now!";
		quest.simpleQuestText = "Final Beholder destroyed";
		quest.questNo = i;
		quest.TalkToQuestNo = -1;
		quest.ProgressKills = 0;
		quest.KillsRequired = 1;
		quest.Exp = 5000f;
		quest.Gold = 15000;
		quest.openInfo = -1;
		
		i++;
		quest = Quests[i];
		quest.Title = "The 3 Mistresses";
		quest.QuestText = "There are 3 more stacks of mistresses guarding this bridge. Work your way along it destroying all who would oppose you. Good luck you are near the end!";
		quest.simpleQuestText = "Mistresses Downed";
		quest.questNo = i;
		quest.TalkToQuestNo = -1;
		quest.ProgressKills = 0;
		quest.KillsRequired = 3;
		quest.Exp = 5000f;
		quest.Gold = 15000;
		quest.openInfo = -1;
		
		i++;
		quest = Quests[i];
		quest.Title = "Last Bridge to Cross";
		quest.QuestText = "The castle guardian is on the last bridge. Warrok is his name and he is a powerful creature. Destroy him and the rest of the armies on the bridge to gain accesss to the castle.";
		quest.simpleQuestText = "Warrok Owned";
		quest.questNo = i;
		quest.TalkToQuestNo = -1;
		quest.ProgressKills = 0;
		quest.KillsRequired = 1;
		quest.Exp = 5000f;
		quest.Gold = 15000;
		quest.openInfo = -1;
		
		i++;
		quest = Quests[i];
		quest.Title = "Destroy the Leviathon";
		quest.QuestText = "The final boss awaits. Kill the leviathon and free your mother!";
		quest.simpleQuestText = "Leviathon Squished";
		quest.questNo = i;
		quest.TalkToQuestNo = -1;
		quest.ProgressKills = 0;
		quest.KillsRequired = 1;
		// This is the only quest filled here with an openInfo of 0 or more. The value 0 selects
		// the ending branch in CompleteQuest, which shows Info[0] after a 5 second delay.
		quest.openInfo = 0;
		quest.Exp = 5000f;
		quest.Gold = 15000;
	}
	
	/// <summary>
	/// Fills the info screen texts: index 0 is the ending shown after the last quest, 1 the key
	/// help, 2 the credits and 3 a closing message for the demo.
	/// </summary>
	void FillInfo()
	{
		Info[0] = "I AM FREE AT LAST! Thank-you Rose for freeing me. For your efforts you deserve to know the truth. When I was younger I delved deep into the dark arts trying to find a way to remove its power. Only by letting its power corrupt me could I find it's deepest and darkest secrets. Washing myself with the darkest evil I found out where we are from and what we are. I knew I would then loose my mind and start destroying everything. So I fashioned a trap for myself, but couldn't put myself in it. The King rallied his armies and attacked me while I was still weak, and placed me in my own trap. I can still be purged of this evil, but for now, the evil can only be satisfied by giving you a slow and painful death. \nSo I am teleporting you into the middle of the ocean, where you will struggle to survive for as long as possible before you finally drown. Withces were traditionally given a trial by water, so what a fitting end! Goodbye and thanks again!  BOOHAHAHAHAHAAHHAHA!\n\nCredits:\nPretty much everything - Programming / Acquiring Art music / Putting the the game together etc.  Jordan Blake \nSnow level design - Casey Blake \n\nSourced art, programming and music assets:\nSam Lee, Chris Daniel Porter,  Nikos Varga, Jordan Blake - Music, Universal sound FX, Generated sounds by Jordan Blake. \nMajor Art contributors, Taylor R., PROTOFACTOR, Mr. Quillon, 3DForge, QLABS, mistvalestudio, pixel512, Hyate, Skyshop, RPGIcons, Shuriken Magic particle effects, CloudTiler, daniel Hart  and many others - Thank You - ask me if I've missed creditting you. \nUI -  NGUI system by DevNomad, Evil (some parts), \nRelief Terrain Pack - Marek Novak\n\nThis game was entirely developed part time by Jordan Blake while he work full time in another job. It took him 10 Months. The game was made for less than $5000.\n\nFeel free to Exit the game by going escape -> exit game when you are ready. \n\nComment on the Withces, Heroes and Magic Facebook page ( search in google ). I would love to here your suggestions/comments!\nJordan Blake.\n";
		Info[1] = "Q - Toggle Slow time/Normal Time. ( Clicking a button restores time to normal )\nShift - Move Only ranged attackers\nALT - Move only Tank units\n'1' - Cast mini wall \n'2' - Cast Lightning - and so on...\n'0' - Summon Golem\nI - Inventory\nM - Mount/Unmount\nCtrl + click button - only selected unit does order.\n\nPanel Enemy: \nTop button on enemies is autoattack\n2nd Button - Attack with disables\n\nPanel Friendly:\nTop button friendly - Heal/shield/defence buff\n2nd button - dispel slows\n3rd button - Mount unit/Taunt\n\nClick ONCE on a button and characters will continue casting/actions while they can.\nHover over buttons to see what they do.\nWASD movement\nGood luck, Have Fun!";
		Info[2] = "Credits:\nPretty much everything - Programming / Acquiring Art music / Putting the the game together etc.  Jordan Blake \nSnow level design - Casey Blake \n\nSourced art, programming and music assets:\nSam Lee, Chris Daniel Porter,  Nikos Varga, Jordan Blake - Music, Universal sound FX, Generated sounds by Jordan Blake. \nMajor Art contributors, Taylor R., PROTOFACTOR, Mr. Quillon, 3DForge, QLABS, mistvalestudio, pixel512, Hyate, Skyshop, RPGIcons, Shuriken Magic particle effects, CloudTiler, daniel Hart  and many others - Thank You - ask me if I've missed creditting you. \nUI -  NGUI system by DevNomad, Evil (some parts), \nRelief Terrain Pack - Marek Novak\n\nThis game was entirely developed part time by Jordan Blake while he work full time in another job. It took him 10 Months. The game was made for less than $5000.\n\nFeel free to Exit the game by going escape -> exit game when you are ready. \n\nComment on the Withces, Heroes and Magic Facebook page ( search in google ). I would love to here your suggestions/comments!\nJordan Blake.";
		Info[3] = "Thank-you for playing the Demo version of WHAM! Many new feature await you in the full version. You can support us by voting on steam greenlight.\nSearch in google for Steam Green Light, then search for Withces Heroes and Magic and vote for it on there!\n\nThanks,\nJordan Blake\n\t\t\t\t\t";
		
	}

	
	/// <summary>
	/// Runs as a coroutine so it can wait for the end of the first frame before reading
	/// party.thePlayer. Until that point playerStats is null, so quest completion must not happen
	/// earlier.
	/// </summary>
	IEnumerator Start () {
		FillQuests();
		FillInfo();
		QuestBox = GameObject.Find("Window 1 (Interaction)");
		QuestLabel = GameObject.Find("QuestDescription");
		label = QuestLabel.GetComponent<UILabel>();
		
		// GameObject.Find only returns active objects, so the completion message is found and
		// cached before it is hidden. CompleteQuest later reactivates it through the cached label.
		GameObject QuestComplete = GameObject.Find("QuestCompleteMessage");
		questCompleteMessage = QuestComplete.GetComponent<UILabel>();
		QuestComplete.SetActive(false);
		
		GameObject QuestTitle = GameObject.Find("TitleLabel");
		titleLabel = QuestTitle.GetComponent<UILabel>();
		
		GameObject RewardLabel = GameObject.Find("TheReward");
		theReward = RewardLabel.GetComponent<UILabel>();
		
		GameObject QuestCount = GameObject.Find("QuestCount");
		questCount = QuestCount.GetComponent<UILabel>();

		GameObject SimpleQuestText = GameObject.Find("SimpleQuestText");
		simpleQuestText = SimpleQuestText.GetComponent<UILabel>();
	
		GameObject QuestContainer = GameObject.Find("QuestContainer");
		resizeTable = QuestContainer.GetComponent<UITableExtended>();
			
		
		// The party lives on the object named Godject; CompleteQuest also looks for an EnemyParty
		// component on the same object.
		partyGO = GameObject.Find("Godject");
		party = partyGO.GetComponent<Party>();
		if(!party)
			Debug.Log("Party not found in "+gameObject.name);
		yield return new WaitForEndOfFrame();
		
		playerStats = party.thePlayer.GetComponent<CombatStats>();
		
	}
	
	/// <summary>
	/// Copies one quest into the quest window and opens it. For example, quest 1 shows the reward
	/// text "+200 Exp +400 Gold" and the count "0/2". questNumber must be a valid index into
	/// Quests.
	/// </summary>
	public void ShowQuest(int questNumber)
	{
		Debug.Log ("questNumber = "+questNumber+Quests[questNumber].QuestText);
		label.text = Quests[questNumber].QuestText;
		titleLabel.text = Quests[questNumber].Title;
		theReward.text = "+"+Quests[questNumber].Exp +" Exp "+"+"+Quests[questNumber].Gold +" Gold";
		questCount.text = Quests[questNumber].ProgressKills+"/"+Quests[questNumber].KillsRequired;
		simpleQuestText.text = Quests[questNumber].simpleQuestText; 
		QuestBox.SetActive(true);
		resizeTable.enabled = true;
		// If this quest names a TalkToQuestNo, that quest's ProgressKills is set to 1 and it is
		// completed, so showing quest 1 finishes quest 0. Showing the same quest again pays
		// nothing more, because CompleteQuest checks completed.
		if(Quests[questNumber].TalkToQuestNo >= 0)
		{
			Quests[Quests[questNumber].TalkToQuestNo].ProgressKills = 1;
			CompleteQuest(Quests[questNumber].TalkToQuestNo);
		}

	}
	
	/// <summary>
	/// Pays a quest's reward once: the completed flag turns any later call for the same index into
	/// a no-op, which KilledForQuest relies on when kills go past the requirement. It shows the
	/// completion label, schedules its hiding, posts the reward to the help box, adds Exp to the
	/// player and Gold to the inventory, and plays a sound. It then handles openInfo.
	/// </summary>
	public void CompleteQuest(int QuestNo)
	{
		if(Quests[QuestNo].completed == false)
		{
			Quests[QuestNo].completed = true;
			questCompleteMessage.gameObject.SetActive(true);
			// The pre-increment hands the coroutine the new count; for example, the third
			// completion passes 3.
			StartCoroutine(TurnOffQuestMessage(++questMessagesShown));
			Inventory.Inv.setHelpBox("" + Quests[QuestNo].Title + " Complete!\n+" + Quests[QuestNo].Exp + " Exp "+"+"+Quests[QuestNo].Gold +" Gold", false);
			playerStats.AddExperience ( Quests[QuestNo].Exp );
			Inventory.Inv.SetGold(Inventory.Inv.Gold + Quests[QuestNo].Gold);
			MasterAudio.PlaySound("QuestComplete");
			// An openInfo below 0 means no info screen. A value of 0 runs the ending path, and any
			// other index shows that Info entry at once.
			if(Quests[QuestNo].openInfo >= 0)
			{
				if(Quests[QuestNo].openInfo == 0)
				{
					// AOEDamage is called around the player now and again in DelayInfo after 5
					// seconds, each time only if an EnemyParty is on the party object.
					EnemyParty ep = partyGO.GetComponent<EnemyParty>();
					if(ep)
						ep.AOEDamage(-10000000f, party.thePlayer.transform.position, 500f, null);
					StartCoroutine(DelayInfo(QuestNo));
				}
				else
				{
					InfoLabel.text = Info[Quests[QuestNo].openInfo];
					InfoScreen.SetActive(true);
				}
			}
		}
	}
	
	/// <summary>
	/// Waits 5 seconds of scaled game time, since WaitForSeconds follows Time.timeScale. It then
	/// repeats the area call around the player's position at that moment and shows the quest's Info
	/// entry.
	/// </summary>
	IEnumerator DelayInfo(int QuestNo)
	{
		yield return new WaitForSeconds(5f);
		EnemyParty ep = partyGO.GetComponent<EnemyParty>();
		if(ep)
			ep.AOEDamage(-10000000f, party.thePlayer.transform.position, 500f, null);
		InfoLabel.text = Info[Quests[QuestNo].openInfo];
		InfoScreen.SetActive(true);
	}
	
	/// <summary>
	/// Shows any Info entry directly. InfoNo must be within 0 to 29, and only 0 to 3 hold text
	/// after FillInfo.
	/// </summary>
	public void OpenInfo(int InfoNo)
	{
		InfoLabel.text = Info[InfoNo];
		InfoScreen.SetActive(true);
	}
	
	/// <summary>
	/// A second completion within 3.5 seconds reuses the same label, so only the latest
	/// completion's coroutine hides it.
	/// </summary>
	IEnumerator TurnOffQuestMessage(int messageNo)
	{
		yield return new WaitForSeconds(3.5f);
		
		// For example, completions at 0s and 2s pass 1 and 2. The first coroutine then sees
		// questMessagesShown at 2 and leaves the label on, and the second hides it at 5.5s.
		if(messageNo == questMessagesShown)
			questCompleteMessage.gameObject.SetActive(false);
	}

	/// <summary>
	/// Counts one kill toward the quest and completes it once the count reaches KillsRequired. With
	/// KillsRequired 3, the third call completes it. Later calls keep raising ProgressKills, but
	/// CompleteQuest does nothing further.
	/// </summary>
	public void KilledForQuest(int QuestNo)
	{
		Quests[QuestNo].ProgressKills++;
		if(Quests[QuestNo].ProgressKills >= Quests[QuestNo].KillsRequired)
		{
			CompleteQuest(QuestNo);
		}
	}
	
	
}
