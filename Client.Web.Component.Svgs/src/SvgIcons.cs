/*
 * Defines the string keys for the icon set as public constants, one per icon, with no logic of its
 * own. Each constant pairs a PascalCase identifier starting with "Icon" with a lower-case key. In
 * the key, words are joined by underscores and a prefix or suffix by a hyphen, so
 * IconSmallArrowRight holds "small-arrow_right". Many keys come in pairs, where a second constant
 * adds "-bg" to a base key, as with "tram" and "tram-bg". Referring to a constant instead of a
 * literal keeps each key's spelling in one place.
 */
namespace Client.Web.Component.Svgs;

/// <summary>
/// The class is static, so it cannot be instantiated and only groups members. Every member is a
/// const string, which C# treats as implicitly static and fixed at compile time. Const values are
/// copied into the compiled code of each assembly that reads them. Changing a value here therefore
/// has no effect in another assembly until that assembly is rebuilt, while renaming a field breaks
/// its callers at compile time. Because they are constants, these fields can also be used as switch
/// case labels and attribute arguments, which static readonly fields could not.
/// </summary>
public static class SvgIcons
{
    /// <summary>
    /// A "-bg" key is its own constant, separate from its base key: "snooz-bg" here, and "snooz" in
    /// IconSnooz further down. Nothing in this class derives one from the other, so an icon wanted
    /// in both forms needs two constants.
    /// </summary>
    public const string IconSnoozBg = "snooz-bg";
    /// <summary>
    /// A "small-" key is distinct from the plain key with the same name. "small-plus" is neither
    /// "plus" (IconPlus) nor "plus-bg" (IconPlusBg), so three constants cover the three forms.
    /// </summary>
    public const string IconSmallPlus = "small-plus";
    public const string IconContact = "contact";
    public const string IconPhosphorCopy = "phosphor_copy";
    public const string IconPallet = "pallet";
    public const string IconSnowCloud = "snow_cloud";
    public const string IconElberixflowLogo = "elberixflow_logo";
    public const string IconCloudAndSunBg = "cloud_and_sun-bg";
    public const string IconSmallInfo = "small-info";
    public const string IconHouse = "house";
    public const string IconShelfBg = "shelf-bg";
    /// <summary>
    /// The key cannot be rebuilt from the identifier. IconPin1 holds "pin_1", with an underscore
    /// before the digit, while IconTram1 holds "tram1" with none, and IconEcology2 holds
    /// "ecology_2" again with one. Read the value rather than deriving it from the field name.
    /// </summary>
    public const string IconPin1Bg = "pin_1-bg";
    public const string IconChartBg = "chart-bg";
    public const string IconHardhatBg = "hardhat-bg";
    public const string IconWind = "wind";
    public const string IconArrowsVertical = "arrows_vertical";
    public const string IconSproutBg = "sprout-bg";
    public const string IconLifebouy = "lifebouy";
    public const string IconPhosphorPlay = "phosphor_play";
    public const string IconCoinsBg = "coins-bg";
    public const string IconCloudSlash = "cloud_slash";
    public const string IconFertilizerBg = "fertilizer-bg";
    public const string IconChart = "chart";
    public const string IconWarningBg = "warning-bg";
    public const string IconCartBg = "cart-bg";
    public const string IconMoonBg = "moon-bg";
    public const string IconQuestionBg = "question-bg";
    public const string IconHamburger = "hamburger";
    public const string IconReloadBg = "reload-bg";
    public const string IconEnergyBg = "energy-bg";
    public const string IconCropBg = "crop-bg";
    public const string IconPickupBg = "pickup-bg";
    public const string IconChartPaperBg = "chart_paper-bg";
    public const string IconPapers = "papers";
    public const string IconUser = "user";
    public const string IconPersonProject = "person_project";
    public const string IconSmallHeart = "small-heart";
    public const string IconPlusBg = "plus-bg";
    public const string IconPersonProjectBg = "person_project-bg";
    public const string IconSmallArrowRight = "small-arrow_right";
    /// <summary>
    /// C# identifiers cannot begin with a digit, so digit keys still carry the Icon prefix: Icon1Bg
    /// holds "1-bg". Each digit from 0 to 9 has three constants spread through the class, a plain
    /// key, a "-bg" key and a "small-" key, for example "4", "4-bg" and "small-4".
    /// </summary>
    public const string Icon1Bg = "1-bg";
    public const string IconPersonLogistics = "person_logistics";
    public const string IconLetter = "letter";
    public const string IconOilBg = "oil-bg";
    public const string IconSequence = "sequence";
    public const string IconRecordingBg = "recording-bg";
    public const string IconFieldsBg = "fields-bg";
    public const string IconPhosphorArrowUp = "phosphor_arrow_up";
    public const string IconCogwheelBg = "cogwheel-bg";
    /// <summary>
    /// A singular key and its plural are separate constants. "crops" here and "crop" in IconCrop
    /// are different strings, and so are "seed" and "seeds" and "message" and "messages". Choose by
    /// constant, not by a name that looks close enough.
    /// </summary>
    public const string IconCrops = "crops";
    public const string Icon3Bg = "3-bg";
    public const string IconTram2 = "tram2";
    public const string IconExport = "export";
    public const string IconCrop = "crop";
    public const string IconPinBg = "pin-bg";
    public const string IconSeedBg = "seed-bg";
    public const string IconPhosphorLeaf = "phosphor_leaf";
    public const string IconSendMail = "send_mail";
    public const string IconMap = "map";
    public const string IconInbox = "inbox";
    public const string IconTrolley = "trolley";
    public const string IconRecording = "recording";
    public const string IconSmallCogwheel = "small-cogwheel";
    public const string IconNotificationBg = "notification-bg";
    /// <summary>
    /// The suffix here is "_fill". The phosphor constants use "_filled" instead, as in
    /// "phosphor_warning_circle_filled". Appending one fixed suffix to a base key does not reach
    /// every filled variant.
    /// </summary>
    public const string IconDiagnosticPinFill = "diagnostic_pin_fill";
    public const string IconSnooz = "snooz";
    public const string IconInfoBg = "info-bg";
    public const string IconPhoneBg = "phone-bg";
    /// <summary>
    /// "tram", "tram1" and "tram2" are three distinct keys. Each has its own "-bg" constant:
    /// IconTramBg, IconTram1Bg and IconTram2Bg.
    /// </summary>
    public const string IconTram1 = "tram1";
    public const string IconSmallCross = "small-cross";
    public const string IconDrillBg = "drill-bg";
    public const string IconRailBg = "rail-bg";
    public const string IconEnergy = "energy";
    public const string IconTruckBg = "truck-bg";
    public const string IconPhosphorArrowLeft = "phosphor_arrow_left";
    public const string IconSmall4 = "small-4";
    public const string IconCalendarBg = "calendar-bg";
    public const string Icon9 = "9";
    /// <summary>
    /// "arrows_left" differs by one letter from "arrow_left" in IconArrowLeft. Two more keys exist
    /// for the same direction, "phosphor_arrow_left" and "small-arrow_left". All four are separate,
    /// and picking the wrong field silently selects a different key.
    /// </summary>
    public const string IconArrowsLeft = "arrows_left";
    public const string IconQuestion = "question";
    public const string IconLock = "lock";
    public const string IconSmallMagnify = "small-magnify";
    public const string Icon7Bg = "7-bg";
    public const string IconTram2Bg = "tram2-bg";
    public const string IconPen = "pen";
    public const string IconPlane = "plane";
    public const string IconFertilizer = "fertilizer";
    public const string IconArrowLeft = "arrow_left";
    public const string IconInvoiceBg = "invoice-bg";
    public const string IconPhosphorUserFour = "phosphor_user_four";
    public const string IconSmallArrowDown = "small-arrow_down";
    public const string IconHouseBg = "house-bg";
    public const string IconLockBg = "lock-bg";
    public const string IconSad = "sad";
    public const string IconDocumentBg = "document-bg";
    /// <summary>
    /// For digit keys the plain value is just the digit, here "8". Only the identifier carries the
    /// Icon prefix.
    /// </summary>
    public const string Icon8 = "8";
    public const string IconHamburgerBg = "hamburger-bg";
    public const string IconLightningAndRainCloudBg = "lightning_and_rain_cloud-bg";
    public const string IconSmall5 = "small-5";
    public const string IconLightningAndRainCloud = "lightning_and_rain_cloud";
    public const string IconSmall7 = "small-7";
    public const string IconRainCloudBg = "rain_cloud-bg";
    public const string IconMagnifyBg = "magnify-bg";
    public const string IconCart = "cart";
    public const string IconEnvelope = "envelope";
    public const string IconFactoryBg = "factory-bg";
    public const string IconTrashcanBg = "trashcan-bg";
    public const string IconExpand = "expand";
    /// <summary>
    /// The single letter "x" in the identifier becomes a lower-case "x" word in the key,
    /// "phosphor_x_circle". Its filled variant is IconPhosphorXCircleFilled, which holds
    /// "phosphor_x_circle_filled".
    /// </summary>
    public const string IconPhosphorXCircle = "phosphor_x_circle";
    public const string IconPin = "pin";
    public const string IconLightningCloudBg = "lightning_cloud-bg";
    public const string IconMast = "mast";
    public const string IconLightBulb = "light_bulb";
    public const string IconForklift = "forklift";
    public const string IconFields = "fields";
    public const string IconCloudyBg = "cloudy-bg";
    public const string IconDateCalendar = "date_calendar";
    public const string IconBolt = "bolt";
    public const string IconPlaneBg = "plane-bg";
    public const string IconPersonFieldservice = "person_fieldservice";
    public const string IconEcology2Bg = "ecology_2-bg";
    public const string IconPalletBg = "pallet-bg";
    public const string IconSmall6 = "small-6";
    public const string IconFog = "fog";
    public const string IconSmall2 = "small-2";
    public const string IconReportBg = "report-bg";
    public const string IconSmallReturn = "small-return";
    public const string IconBook = "book";
    public const string IconCollapse = "collapse";
    public const string IconQuit = "quit";
    public const string IconForkliftBg = "forklift-bg";
    public const string IconCloudRainAndSun = "cloud_rain_and_sun";
    public const string IconTrain = "train";
    public const string IconPrimitive = "primitive";
    public const string IconPersonFieldserviceBg = "person_fieldservice-bg";
    public const string IconBell = "bell";
    public const string IconPhosphorDiagnostic = "phosphor_diagnostic";
    public const string IconLightBulbBg = "light_bulb-bg";
    public const string IconPaperClipBg = "paper_clip-bg";
    public const string IconUserGroupBg = "user_group-bg";
    public const string IconPickup = "pickup";
    public const string IconPin1 = "pin_1";
    public const string IconPrinterBg = "printer-bg";
    public const string IconDownloadSimple = "download_simple";
    public const string IconSmall3 = "small-3";
    public const string IconTrolleyBg = "trolley-bg";
    public const string IconArrowRight = "arrow_right";
    public const string IconClockBg = "clock-bg";
    public const string IconArrowLeftBg = "arrow_left-bg";
    public const string IconSmall1 = "small-1";
    public const string IconLightningCloud = "lightning_cloud";
    public const string IconLineStart = "line_start";
    public const string IconFactory = "factory";
    public const string Icon5Bg = "5-bg";
    public const string IconRecord = "record";
    public const string IconHappyBg = "happy-bg";
    public const string IconPlus = "plus";
    public const string IconDocument = "document";
    public const string Icon9Bg = "9-bg";
    public const string IconCheck = "check";
    public const string IconWarning = "warning";
    public const string IconMobilePhoneBg = "mobile_phone-bg";
    public const string IconDropBg = "drop-bg";
    /// <summary>
    /// The filled form takes the base key and adds "_filled", so IconPhosphorWarningCircle
    /// "phosphor_warning_circle" becomes "phosphor_warning_circle_filled". That rule holds only
    /// within the phosphor keys shown here.
    /// </summary>
    public const string IconPhosphorWarningCircleFilled = "phosphor_warning_circle_filled";
    public const string IconArrowsClockwise = "arrows_clockwise";
    public const string IconBarcodeBg = "barcode-bg";
    public const string IconWrenchBg = "wrench-bg";
    public const string IconEmail = "email";
    public const string IconArrowsRight = "arrows_right";
    public const string IconBookBg = "book-bg";
    public const string IconFunnelSimple = "funnel_simple";
    public const string IconHappy = "happy";
    public const string IconInfo = "info";
    public const string IconCloudAndMoonBg = "cloud_and_moon-bg";
    public const string IconOil = "oil";
    public const string IconSmall0 = "small-0";
    public const string IconBugBg = "bug-bg";
    public const string IconPhosphorArrowClockwise = "phosphor_arrow_clockwise";
    public const string Icon0 = "0";
    public const string IconTram = "tram";
    public const string Icon0Bg = "0-bg";
    /// <summary>
    /// "reload", "refresh", "arrows_clockwise" and "phosphor_arrow_clockwise" are four different
    /// keys. Each has its own constant, and only "reload" also has a "-bg" form.
    /// </summary>
    public const string IconReload = "reload";
    public const string IconCoins = "coins";
    public const string IconSmallArrowUp = "small-arrow_up";
    public const string IconRefresh = "refresh";
    public const string IconSmallExclamation = "small-exclamation";
    public const string IconWindBg = "wind-bg";
    public const string IconSunBg = "sun-bg";
    public const string Icon1 = "1";
    public const string Icon3 = "3";
    public const string IconChecklistBg = "checklist-bg";
    public const string IconCaretDown = "caret_down";
    public const string IconMessage = "message";
    public const string IconBox = "box";
    public const string IconMessages = "messages";
    public const string IconSmallArrowLeft = "small-arrow_left";
    public const string IconShelf = "shelf";
    public const string IconCloudBg = "cloud-bg";
    public const string IconReport = "report";
    public const string IconSmallCheck = "small-check";
    public const string IconPhosphorCheckCircle = "phosphor_check_circle";
    public const string IconNotification = "notification";
    public const string IconArrowsInSimple = "arrows_in_simple";
    public const string IconPhosphorCaretDown = "phosphor_caret_down";
    public const string IconPhosphorArrowRight = "phosphor_arrow_right";
    /// <summary>
    /// "default" is an ordinary key like the others. Nothing in this class makes it a fallback for
    /// keys that are not listed.
    /// </summary>
    public const string IconDefault = "default";
    public const string IconNum = "num";
    public const string IconConstructionBg = "construction-bg";
    public const string IconSeeds = "seeds";
    public const string IconRail = "rail";
    public const string IconBarcode = "barcode";
    public const string IconCloudRainAndSunBg = "cloud_rain_and_sun-bg";
    public const string IconSmallWarning = "small-warning";
    public const string IconPhosphorArrowDown = "phosphor_arrow_down";
    public const string Icon2 = "2";
    public const string IconPrinter = "printer";
    public const string IconLifebouyBg = "lifebouy-bg";
    public const string IconPersonConstructionBg = "person_construction-bg";
    public const string IconTruck = "truck";
    public const string IconLetterBg = "letter-bg";
    public const string Icon6 = "6";
    public const string IconMessagesBg = "messages-bg";
    public const string IconPersonSales = "person_sales";
    public const string IconPersonServiceBg = "person_service-bg";
    public const string IconUserBg = "user-bg";
    public const string IconTrainBg = "train-bg";
    public const string IconSmallQuestion = "small-question";
    public const string IconFirstaid = "firstaid";
    public const string IconWindyCloud = "windy_cloud";
    public const string IconNumBg = "num-bg";
    public const string IconArrowRightBg = "arrow_right-bg";
    public const string IconConstruction = "construction";
    /// <summary>
    /// "magnify", "magnifying_glass" and "small-magnify" are three distinct keys. Only "magnify"
    /// has a "-bg" constant, IconMagnifyBg.
    /// </summary>
    public const string IconMagnify = "magnify";
    public const string IconSeedsBg = "seeds-bg";
    public const string IconPersonLogisticsBg = "person_logistics-bg";
    public const string IconPhosphorWarningCircle = "phosphor_warning_circle";
    public const string Icon7 = "7";
    public const string IconPersonSalesBg = "person_sales-bg";
    public const string IconSun = "sun";
    public const string IconWrench = "wrench";
    public const string IconTrashcan = "trashcan";
    public const string IconChecklist = "checklist";
    public const string IconMessageBg = "message-bg";
    public const string IconSmall8 = "small-8";
    public const string IconCloudAndMoon = "cloud_and_moon";
    public const string Icon5 = "5";
    public const string IconPhosphorStopCircle = "phosphor_stop_circle";
    public const string Icon2Bg = "2-bg";
    public const string IconBanana = "banana";
    public const string IconSendMailBg = "send_mail-bg";
    public const string IconEmailBg = "email-bg";
    public const string IconBug = "bug";
    public const string IconArrowsLeftBg = "arrows_left-bg";
    public const string IconSmallDownload = "small-download";
    public const string IconCloudArrowDown = "cloud_arrow_down";
    public const string IconChartPaper = "chart_paper";
    public const string Icon4 = "4";
    public const string IconSmall9 = "small-9";
    public const string IconEnvelopeBg = "envelope-bg";
    public const string IconPenBg = "pen-bg";
    public const string IconSnowCloudBg = "snow_cloud-bg";
    public const string IconPhosphorMinusCircle = "phosphor_minus_circle";
    public const string IconClock = "clock";
    public const string IconPaperClip = "paper_clip";
    public const string IconEcology2 = "ecology_2";
    public const string IconPhone = "phone";
    public const string IconCloudAndSun = "cloud_and_sun";
    public const string IconTractor = "tractor";
    public const string IconPhosphorCheckCircleFilled = "phosphor_check_circle_filled";
    public const string IconCameraPreview = "camera_preview";
    public const string IconSprout = "sprout";
    public const string IconWindyCloudBg = "windy_cloud-bg";
    public const string IconPersonConstruction = "person_construction";
    public const string IconTractorBg = "tractor-bg";
    public const string IconUndo = "undo";
    public const string IconStack = "stack";
    public const string IconContactBg = "contact-bg";
    public const string IconOfficeBg = "office-bg";
    public const string IconBananaBg = "banana-bg";
    public const string IconMapBg = "map-bg";
    public const string IconHardhat = "hardhat";
    public const string IconDiagnosticPin = "diagnostic_pin";
    public const string IconPersonService = "person_service";
    public const string IconCogwheel = "cogwheel";
    public const string IconCalendar = "calendar";
    public const string IconSmallStar = "small-star";
    public const string IconPhosphorClockCircleFilled = "phosphor_clock_circle_filled";
    public const string IconCheckBg = "check-bg";
    public const string IconInboxBg = "inbox-bg";
    public const string Icon6Bg = "6-bg";
    public const string IconCloud = "cloud";
    public const string IconMobilePhone = "mobile_phone";
    public const string IconBoltBg = "bolt-bg";
    public const string IconDrill = "drill";
    public const string IconInvoice = "invoice";
    public const string IconUserGroup = "user_group";
    public const string IconOffice = "office";
    public const string IconPapersBg = "papers-bg";
    public const string IconEcology = "ecology";
    /// <summary>
    /// "logo" is a separate key from "elberixflow_logo" in IconElberixflowLogo. Neither key has a
    /// "-bg" form.
    /// </summary>
    public const string IconLogo = "logo";
    public const string IconPause = "pause";
    public const string IconPhosphorSignOut = "phosphor_sign_out";
    public const string IconSeed = "seed";
    public const string IconCloudy = "cloudy";
    public const string IconTramBg = "tram-bg";
    public const string IconSadBg = "sad-bg";
    public const string IconPhosphorClockCircle = "phosphor_clock_circle";
    public const string Icon4Bg = "4-bg";
    public const string IconTram1Bg = "tram1-bg";
    public const string IconPhosphorDataWarning = "phosphor_data_warning";
    public const string IconPhosphorXCircleFilled = "phosphor_x_circle_filled";
    public const string IconDrop = "drop";
    public const string IconFogBg = "fog-bg";
    public const string Icon8Bg = "8-bg";
    public const string IconRainCloud = "rain_cloud";
    public const string IconEcologyBg = "ecology-bg";
    public const string IconBoxBg = "box-bg";
    public const string IconCropsBg = "crops-bg";
    public const string IconPhosphorGear = "phosphor_gear";
    public const string IconMagnifyingGlass = "magnifying_glass";
    public const string IconMoon = "moon";
    public const string IconBellBg = "bell-bg";
    public const string IconMastBg = "mast-bg";
    public const string IconSmallPen = "small-pen";
    public const string IconArrowsRightBg = "arrows_right-bg";
    /// <summary>
    /// To add an icon, add a const field here whose value follows the key pattern above. The
    /// compiler rejects two fields with the same name but accepts two fields with the same value,
    /// so check that a new key is not already present under another identifier.
    /// </summary>
    public const string IconFirstaidBg = "firstaid-bg";
}
