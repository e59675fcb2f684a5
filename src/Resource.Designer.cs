#pragma warning disable 1591

namespace ObteBex
{
	/// <summary>
	/// Holder static class for storing your resource indices.
	/// </summary>
	[global::System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Android.Build.Tasks", "1.0.0.0")]
	public class Resource
	{
		static Resource()
		{
			global::Android.Runtime.ResourceIdManager.UpdateIdValues();
		}
		
		public static void UpdateIdValues()
		{
		}
		
		public class Animation
		{
			
			// aapt resource value: 0x7f040004
			public const int anim20 = 2130968580;
			
			// aapt resource value: 0x7f040005
			public const int anim21 = 2130968581;
			
			// aapt resource value: 0x7f040006
			public const int anim22 = 2130968582;
			
			// aapt resource value: 0x7f040007
			public const int anim23 = 2130968583;
			
			// aapt resource value: 0x7f040000
			public const int enter = 2130968576;
			
			// aapt resource value: 0x7f040001
			public const int enter_opp = 2130968577;
			
			// aapt resource value: 0x7f040002
			public const int exit = 2130968578;
			
			// aapt resource value: 0x7f040003
			public const int exit_opp = 2130968579;
			
			// aapt resource value: 0x7f040008
			public const int push_left_enter = 2130968584;
			
			// aapt resource value: 0x7f040009
			public const int push_left_exit = 2130968585;
			
			// aapt resource value: 0x7f04000a
			public const int push_right_enter = 2130968586;
			
			// aapt resource value: 0x7f04000b
			public const int push_right_exit = 2130968587;
			
			static Animation()
			{
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}

			private Animation()
			{
			}
		}
		
		public class Array
		{
			
			// aapt resource value: 0x7f060001
			public const int lblRounds = 2131099649;
			
			// aapt resource value: 0x7f060000
			public const int lblTreeTypes = 2131099648;
			
			static Array()
			{
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}

			private Array()
			{
			}
		}
		
		public class Attribute
		{
			static Attribute()
			{
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}

			private Attribute()
			{
			}
		}
		
		public class Drawable
		{
			
			// aapt resource value: 0x7f02002b
			public const int active_bg_blue = 2130837547;
			
			// aapt resource value: 0x7f02002c
			public const int active_bg_gray = 2130837548;
			
			// aapt resource value: 0x7f02002d
			public const int active_bg_green = 2130837549;
			
			// aapt resource value: 0x7f020000
			public const int bgh13 = 2130837504;
			
			// aapt resource value: 0x7f020001
			public const int bgh14 = 2130837505;
			
			// aapt resource value: 0x7f020002
			public const int bgorig2 = 2130837506;
			
			// aapt resource value: 0x7f020003
			public const int bird_32_blue = 2130837507;
			
			// aapt resource value: 0x7f020004
			public const int bluebutton = 2130837508;
			
			// aapt resource value: 0x7f020005
			public const int dt10win250 = 2130837509;
			
			// aapt resource value: 0x7f020006
			public const int dt1win250 = 2130837510;
			
			// aapt resource value: 0x7f020007
			public const int dt25win250 = 2130837511;
			
			// aapt resource value: 0x7f020008
			public const int dt50win = 2130837512;
			
			// aapt resource value: 0x7f020009
			public const int dt50win250 = 2130837513;
			
			// aapt resource value: 0x7f02000a
			public const int dt5win250 = 2130837514;
			
			// aapt resource value: 0x7f02000b
			public const int dtdbl = 2130837515;
			
			// aapt resource value: 0x7f02000c
			public const int dtdbl_24 = 2130837516;
			
			// aapt resource value: 0x7f02000d
			public const int dtperflight = 2130837517;
			
			// aapt resource value: 0x7f02000e
			public const int fb = 2130837518;
			
			// aapt resource value: 0x7f02000f
			public const int gn2_40 = 2130837519;
			
			// aapt resource value: 0x7f020010
			public const int goffn2_40 = 2130837520;
			
			// aapt resource value: 0x7f020011
			public const int graybar = 2130837521;
			
			// aapt resource value: 0x7f020012
			public const int greenbulb = 2130837522;
			
			// aapt resource value: 0x7f020013
			public const int greenbulbon = 2130837523;
			
			// aapt resource value: 0x7f020014
			public const int greybutton = 2130837524;
			
			// aapt resource value: 0x7f020015
			public const int homebutton = 2130837525;
			
			// aapt resource value: 0x7f020016
			public const int Icon = 2130837526;
			
			// aapt resource value: 0x7f020017
			public const int lanebutton = 2130837527;
			
			// aapt resource value: 0x7f02002e
			public const int littletrieye = 2130837550;
			
			// aapt resource value: 0x7f020018
			public const int loser1 = 2130837528;
			
			// aapt resource value: 0x7f020019
			public const int loser1x150 = 2130837529;
			
			// aapt resource value: 0x7f02002f
			public const int menu_button = 2130837551;
			
			// aapt resource value: 0x7f020030
			public const int menu_button_disabled = 2130837552;
			
			// aapt resource value: 0x7f02001a
			public const int offbutton = 2130837530;
			
			// aapt resource value: 0x7f02001b
			public const int on2_20 = 2130837531;
			
			// aapt resource value: 0x7f02001c
			public const int ooffn2_20 = 2130837532;
			
			// aapt resource value: 0x7f02001d
			public const int redbulb = 2130837533;
			
			// aapt resource value: 0x7f02001e
			public const int redbulbon = 2130837534;
			
			// aapt resource value: 0x7f02001f
			public const int rn2_40 = 2130837535;
			
			// aapt resource value: 0x7f020020
			public const int roffn2_40 = 2130837536;
			
			// aapt resource value: 0x7f020021
			public const int splash = 2130837537;
			
			// aapt resource value: 0x7f020022
			public const int winner1 = 2130837538;
			
			// aapt resource value: 0x7f020023
			public const int winner1x150 = 2130837539;
			
			// aapt resource value: 0x7f020024
			public const int yellowbulb = 2130837540;
			
			// aapt resource value: 0x7f020025
			public const int yellowbulbon = 2130837541;
			
			// aapt resource value: 0x7f020026
			public const int yellowminibulb = 2130837542;
			
			// aapt resource value: 0x7f020027
			public const int yellowminibulbon = 2130837543;
			
			// aapt resource value: 0x7f020028
			public const int yn_40 = 2130837544;
			
			// aapt resource value: 0x7f020029
			public const int yoffn2_40 = 2130837545;
			
			// aapt resource value: 0x7f02002a
			public const int yt = 2130837546;
			
			static Drawable()
			{
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}

			private Drawable()
			{
			}
		}
		
		public class Id
		{
			
			// aapt resource value: 0x7f0a001e
			public const int btn14Reruns = 2131230750;
			
			// aapt resource value: 0x7f0a001f
			public const int btn30Reruns = 2131230751;
			
			// aapt resource value: 0x7f0a0020
			public const int btn63Reruns = 2131230752;
			
			// aapt resource value: 0x7f0a001d
			public const int btn6Reruns = 2131230749;
			
			// aapt resource value: 0x7f0a003e
			public const int btnActive = 2131230782;
			
			// aapt resource value: 0x7f0a0042
			public const int btnAwards = 2131230786;
			
			// aapt resource value: 0x7f0a000e
			public const int btnCancel = 2131230734;
			
			// aapt resource value: 0x7f0a003c
			public const int btnComputer = 2131230780;
			
			// aapt resource value: 0x7f0a0037
			public const int btnCreate = 2131230775;
			
			// aapt resource value: 0x7f0a0067
			public const int btnGo = 2131230823;
			
			// aapt resource value: 0x7f0a0036
			public const int btnGuest = 2131230774;
			
			// aapt resource value: 0x7f0a003f
			public const int btnInvite = 2131230783;
			
			// aapt resource value: 0x7f0a0021
			public const int btnNext = 2131230753;
			
			// aapt resource value: 0x7f0a000d
			public const int btnOK = 2131230733;
			
			// aapt resource value: 0x7f0a003a
			public const int btnOther = 2131230778;
			
			// aapt resource value: 0x7f0a003b
			public const int btnRandom = 2131230779;
			
			// aapt resource value: 0x7f0a0043
			public const int btnRefresh = 2131230787;
			
			// aapt resource value: 0x7f0a002e
			public const int btnRematch = 2131230766;
			
			// aapt resource value: 0x7f0a0068
			public const int btnRerun = 2131230824;
			
			// aapt resource value: 0x7f0a0040
			public const int btnResults = 2131230784;
			
			// aapt resource value: 0x7f0a0045
			public const int centerPoint = 2131230789;
			
			// aapt resource value: 0x7f0a005b
			public const int g1 = 2131230811;
			
			// aapt resource value: 0x7f0a005c
			public const int g2 = 2131230812;
			
			// aapt resource value: 0x7f0a0049
			public const int gb1 = 2131230793;
			
			// aapt resource value: 0x7f0a0012
			public const int grid_item_opponent = 2131230738;
			
			// aapt resource value: 0x7f0a0013
			public const int grid_item_status = 2131230739;
			
			// aapt resource value: 0x7f0a0010
			public const int grid_item_type = 2131230736;
			
			// aapt resource value: 0x7f0a006a
			public const int grid_user1 = 2131230826;
			
			// aapt resource value: 0x7f0a006b
			public const int grid_user2 = 2131230827;
			
			// aapt resource value: 0x7f0a0069
			public const int grid_winner = 2131230825;
			
			// aapt resource value: 0x7f0a0039
			public const int guestMsg = 2131230777;
			
			// aapt resource value: 0x7f0a0038
			public const int guestMsgLayout = 2131230776;
			
			// aapt resource value: 0x7f0a0000
			public const int imageMasthead = 2131230720;
			
			// aapt resource value: 0x7f0a0028
			public const int imageView4 = 2131230760;
			
			// aapt resource value: 0x7f0a001a
			public const int img10win = 2131230746;
			
			// aapt resource value: 0x7f0a0019
			public const int img25win = 2131230745;
			
			// aapt resource value: 0x7f0a0018
			public const int img50win = 2131230744;
			
			// aapt resource value: 0x7f0a001b
			public const int img5win = 2131230747;
			
			// aapt resource value: 0x7f0a0014
			public const int imgMasthead = 2131230740;
			
			// aapt resource value: 0x7f0a0017
			public const int imgperflight = 2131230743;
			
			// aapt resource value: 0x7f0a0066
			public const int lblReaction = 2131230822;
			
			// aapt resource value: 0x7f0a000c
			public const int linearLayout1 = 2131230732;
			
			// aapt resource value: 0x7f0a000f
			public const int ll1 = 2131230735;
			
			// aapt resource value: 0x7f0a0011
			public const int ll2 = 2131230737;
			
			// aapt resource value: 0x7f0a0035
			public const int ll3 = 2131230773;
			
			// aapt resource value: 0x7f0a002d
			public const int lvDetailedResults = 2131230765;
			
			// aapt resource value: 0x7f0a0031
			public const int lvInvites = 2131230769;
			
			// aapt resource value: 0x7f0a0015
			public const int lvResults = 2131230741;
			
			// aapt resource value: 0x7f0a006e
			public const int mnuAbout = 2131230830;
			
			// aapt resource value: 0x7f0a006d
			public const int mnuFeedback = 2131230829;
			
			// aapt resource value: 0x7f0a006c
			public const int mnuLogout = 2131230828;
			
			// aapt resource value: 0x7f0a004a
			public const int pres1_l1 = 2131230794;
			
			// aapt resource value: 0x7f0a004c
			public const int pres1_l2 = 2131230796;
			
			// aapt resource value: 0x7f0a004b
			public const int pres2_l1 = 2131230795;
			
			// aapt resource value: 0x7f0a004d
			public const int pres2_l2 = 2131230797;
			
			// aapt resource value: 0x7f0a005e
			public const int r1 = 2131230814;
			
			// aapt resource value: 0x7f0a005f
			public const int r2 = 2131230815;
			
			// aapt resource value: 0x7f0a0050
			public const int s1_l1 = 2131230800;
			
			// aapt resource value: 0x7f0a0052
			public const int s1_l2 = 2131230802;
			
			// aapt resource value: 0x7f0a0051
			public const int s2_l1 = 2131230801;
			
			// aapt resource value: 0x7f0a0053
			public const int s2_l2 = 2131230803;
			
			// aapt resource value: 0x7f0a0027
			public const int scrollView1 = 2131230759;
			
			// aapt resource value: 0x7f0a0023
			public const int spinRounds = 2131230755;
			
			// aapt resource value: 0x7f0a0022
			public const int spinTrees = 2131230754;
			
			// aapt resource value: 0x7f0a0048
			public const int tableLayout0 = 2131230792;
			
			// aapt resource value: 0x7f0a0001
			public const int tableLayout1 = 2131230721;
			
			// aapt resource value: 0x7f0a004e
			public const int tableLayout2 = 2131230798;
			
			// aapt resource value: 0x7f0a004f
			public const int tableLayout3 = 2131230799;
			
			// aapt resource value: 0x7f0a0054
			public const int tableLayout4 = 2131230804;
			
			// aapt resource value: 0x7f0a0016
			public const int tableRow0 = 2131230742;
			
			// aapt resource value: 0x7f0a0002
			public const int tableRow1 = 2131230722;
			
			// aapt resource value: 0x7f0a0005
			public const int tableRow2 = 2131230725;
			
			// aapt resource value: 0x7f0a0008
			public const int tableRow3 = 2131230728;
			
			// aapt resource value: 0x7f0a000b
			public const int tableRow4 = 2131230731;
			
			// aapt resource value: 0x7f0a001c
			public const int tableRow5 = 2131230748;
			
			// aapt resource value: 0x7f0a005d
			public const int tableRow6 = 2131230813;
			
			// aapt resource value: 0x7f0a0060
			public const int tableRow7 = 2131230816;
			
			// aapt resource value: 0x7f0a0063
			public const int tableRow8 = 2131230819;
			
			// aapt resource value: 0x7f0a0003
			public const int textView1 = 2131230723;
			
			// aapt resource value: 0x7f0a0004
			public const int textView2 = 2131230724;
			
			// aapt resource value: 0x7f0a0029
			public const int textView22 = 2131230761;
			
			// aapt resource value: 0x7f0a0006
			public const int textView3 = 2131230726;
			
			// aapt resource value: 0x7f0a0009
			public const int textView4 = 2131230729;
			
			// aapt resource value: 0x7f0a0007
			public const int textView5 = 2131230727;
			
			// aapt resource value: 0x7f0a000a
			public const int textView6 = 2131230730;
			
			// aapt resource value: 0x7f0a0044
			public const int theTreeLeft = 2131230788;
			
			// aapt resource value: 0x7f0a0046
			public const int theTreeRight = 2131230790;
			
			// aapt resource value: 0x7f0a0064
			public const int txtDial1 = 2131230820;
			
			// aapt resource value: 0x7f0a0065
			public const int txtDial2 = 2131230821;
			
			// aapt resource value: 0x7f0a0025
			public const int txtDialin = 2131230757;
			
			// aapt resource value: 0x7f0a002a
			public const int txtEmail = 2131230762;
			
			// aapt resource value: 0x7f0a0041
			public const int txtInstructions = 2131230785;
			
			// aapt resource value: 0x7f0a0061
			public const int txtLane1 = 2131230817;
			
			// aapt resource value: 0x7f0a0062
			public const int txtLane2 = 2131230818;
			
			// aapt resource value: 0x7f0a0030
			public const int txtMsg = 2131230768;
			
			// aapt resource value: 0x7f0a002f
			public const int txtName = 2131230767;
			
			// aapt resource value: 0x7f0a0024
			public const int txtOppDialin = 2131230756;
			
			// aapt resource value: 0x7f0a0032
			public const int txtOpponent = 2131230770;
			
			// aapt resource value: 0x7f0a002c
			public const int txtPassword = 2131230764;
			
			// aapt resource value: 0x7f0a003d
			public const int txtRands = 2131230781;
			
			// aapt resource value: 0x7f0a0026
			public const int txtRollout = 2131230758;
			
			// aapt resource value: 0x7f0a0047
			public const int txtRound = 2131230791;
			
			// aapt resource value: 0x7f0a0034
			public const int txtRounds = 2131230772;
			
			// aapt resource value: 0x7f0a0033
			public const int txtTree = 2131230771;
			
			// aapt resource value: 0x7f0a002b
			public const int txtUsername = 2131230763;
			
			// aapt resource value: 0x7f0a0055
			public const int y1_l1 = 2131230805;
			
			// aapt resource value: 0x7f0a0056
			public const int y1_l2 = 2131230806;
			
			// aapt resource value: 0x7f0a0057
			public const int y2_l1 = 2131230807;
			
			// aapt resource value: 0x7f0a0058
			public const int y2_l2 = 2131230808;
			
			// aapt resource value: 0x7f0a0059
			public const int y3_l1 = 2131230809;
			
			// aapt resource value: 0x7f0a005a
			public const int y3_l2 = 2131230810;
			
			static Id()
			{
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}

			private Id()
			{
			}
		}
		
		public class Layout
		{
			
			// aapt resource value: 0x7f030000
			public const int About = 2130903040;
			
			// aapt resource value: 0x7f030001
			public const int ActiveGameGridItem = 2130903041;
			
			// aapt resource value: 0x7f030002
			public const int ActiveGames = 2130903042;
			
			// aapt resource value: 0x7f030003
			public const int Badges = 2130903043;
			
			// aapt resource value: 0x7f030004
			public const int BuyReruns = 2130903044;
			
			// aapt resource value: 0x7f030005
			public const int ComputerGame = 2130903045;
			
			// aapt resource value: 0x7f030006
			public const int ConvertAccount = 2130903046;
			
			// aapt resource value: 0x7f030007
			public const int CreateAccount = 2130903047;
			
			// aapt resource value: 0x7f030008
			public const int DetailedResults = 2130903048;
			
			// aapt resource value: 0x7f030009
			public const int Feedback = 2130903049;
			
			// aapt resource value: 0x7f03000a
			public const int Invitations = 2130903050;
			
			// aapt resource value: 0x7f03000b
			public const int InviteDetails = 2130903051;
			
			// aapt resource value: 0x7f03000c
			public const int LogIn = 2130903052;
			
			// aapt resource value: 0x7f03000d
			public const int Main = 2130903053;
			
			// aapt resource value: 0x7f03000e
			public const int PracticeTree = 2130903054;
			
			// aapt resource value: 0x7f03000f
			public const int RandomGame = 2130903055;
			
			// aapt resource value: 0x7f030010
			public const int ResultGridItem = 2130903056;
			
			// aapt resource value: 0x7f030011
			public const int Results = 2130903057;
			
			// aapt resource value: 0x7f030012
			public const int RoundGridItem = 2130903058;
			
			// aapt resource value: 0x7f030013
			public const int UserMenu = 2130903059;
			
			static Layout()
			{
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}

			private Layout()
			{
			}
		}
		
		public class String
		{
			
			// aapt resource value: 0x7f050000
			public const int ApplicationName = 2131034112;
			
			// aapt resource value: 0x7f050006
			public const int dtlink = 2131034118;
			
			// aapt resource value: 0x7f050005
			public const int lblCancel = 2131034117;
			
			// aapt resource value: 0x7f050004
			public const int lblOK = 2131034116;
			
			// aapt resource value: 0x7f050001
			public const int mnuLblAbout = 2131034113;
			
			// aapt resource value: 0x7f050003
			public const int mnuLblFeedback = 2131034115;
			
			// aapt resource value: 0x7f050002
			public const int mnuLblLogout = 2131034114;
			
			static String()
			{
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}

			private String()
			{
			}
		}
		
		public class Style
		{
			
			// aapt resource value: 0x7f070001
			public const int DTHeader = 2131165185;
			
			// aapt resource value: 0x7f070000
			public const int Theme_Splash = 2131165184;
			
			static Style()
			{
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}

			private Style()
			{
			}
		}
	}
}

#pragma warning restore 1591
