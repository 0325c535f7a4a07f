/*
 * Declares a set of fixed value lists as enums, and every member carries a JsonName attribute
 * holding a string form next to its C# name. None of the enums sets explicit values, so each
 * member's integer is its position, counting from zero in declaration order. The default value of
 * a field of any of these types is therefore its first member. The enums share no state and call
 * nothing; they only supply names, positions and attribute strings to the code that uses them.
 * Reordering or inserting members changes the integer of every later member, while the JsonName
 * strings stay as written.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
namespace TELDERIA.Server.Wim
{
     /// <summary>
     /// Holds 151 members numbered implicitly from Unknown = 0, so NoAnswer = 1, Dairy = 2, and the
     /// last member, Other, is 150. An unassigned field of this type reads as Unknown, not
     /// NoAnswer, so the two are told apart only when a value is set on purpose. Neighbouring
     /// members sit in runs of related fields, such as farming, arts and construction, but the enum
     /// records no grouping, and the order is the only link between them. Each JsonName string is
     /// the member name with its first letter lowered: ELearning gives "eLearning" and
     /// ArtsAndCrafts gives "artsAndCrafts". ToString() still returns the C# name, such as
     /// "ArtsAndCrafts". Casting 151 or any higher integer to this type does not throw; it gives a
     /// value with no name, for which Enum.IsDefined returns false.
     /// </summary>
     public enum SubIndustryCode
     {
          /// <summary>[JsonName("unknown")]</summary>
          [JsonName("unknown")]
          Unknown,
          /// <summary>[JsonName("noAnswer")]</summary>
          [JsonName("noAnswer")]
          NoAnswer,
          /// <summary>[JsonName("dairy")]</summary>
          [JsonName("dairy")]
          Dairy,
          /// <summary>[JsonName("farming")]</summary>
          [JsonName("farming")]
          Farming,
          /// <summary>[JsonName("fishery")]</summary>
          [JsonName("fishery")]
          Fishery,
          /// <summary>[JsonName("ranching")]</summary>
          [JsonName("ranching")]
          Ranching,
          /// <summary>[JsonName("animation")]</summary>
          [JsonName("animation")]
          Animation,
          /// <summary>[JsonName("artsAndCrafts")]</summary>
          [JsonName("artsAndCrafts")]
          ArtsAndCrafts,
          /// <summary>[JsonName("design")]</summary>
          [JsonName("design")]
          Design,
          /// <summary>[JsonName("fineArt")]</summary>
          [JsonName("fineArt")]
          FineArt,
          /// <summary>[JsonName("motionPicturesAndFilm")]</summary>
          [JsonName("motionPicturesAndFilm")]
          MotionPicturesAndFilm,
          /// <summary>[JsonName("museumsAndInstitutions")]</summary>
          [JsonName("museumsAndInstitutions")]
          MuseumsAndInstitutions,
          /// <summary>[JsonName("music")]</summary>
          [JsonName("music")]
          Music,
          /// <summary>[JsonName("performingArts")]</summary>
          [JsonName("performingArts")]
          PerformingArts,
          /// <summary>[JsonName("photography")]</summary>
          [JsonName("photography")]
          Photography,
          /// <summary>[JsonName("architecturePlanning")]</summary>
          [JsonName("architecturePlanning")]
          ArchitecturePlanning,
          /// <summary>[JsonName("buildingMaterials")]</summary>
          [JsonName("buildingMaterials")]
          BuildingMaterials,
          /// <summary>[JsonName("civilEngineering")]</summary>
          [JsonName("civilEngineering")]
          CivilEngineering,
          /// <summary>[JsonName("construction")]</summary>
          [JsonName("construction")]
          Construction,
          /// <summary>[JsonName("apparelFashion")]</summary>
          [JsonName("apparelFashion")]
          ApparelFashion,
          /// <summary>[JsonName("consumerElectronics")]</summary>
          [JsonName("consumerElectronics")]
          ConsumerElectronics,
          /// <summary>[JsonName("consumerGoods")]</summary>
          [JsonName("consumerGoods")]
          ConsumerGoods,
          /// <summary>[JsonName("cosmetics")]</summary>
          [JsonName("cosmetics")]
          Cosmetics,
          /// <summary>[JsonName("foodProduction")]</summary>
          [JsonName("foodProduction")]
          FoodProduction,
          /// <summary>[JsonName("furniture")]</summary>
          [JsonName("furniture")]
          Furniture,
          /// <summary>[JsonName("importAndExport")]</summary>
          [JsonName("importAndExport")]
          ImportAndExport,
          /// <summary>[JsonName("luxuryGoodsJewelry")]</summary>
          [JsonName("luxuryGoodsJewelry")]
          LuxuryGoodsJewelry,
          /// <summary>[JsonName("retail")]</summary>
          [JsonName("retail")]
          Retail,
          /// <summary>[JsonName("sportingGoods")]</summary>
          [JsonName("sportingGoods")]
          SportingGoods,
          /// <summary>[JsonName("supermarkets")]</summary>
          [JsonName("supermarkets")]
          Supermarkets,
          /// <summary>[JsonName("tobacco")]</summary>
          [JsonName("tobacco")]
          Tobacco,
          /// <summary>[JsonName("wholesale")]</summary>
          [JsonName("wholesale")]
          Wholesale,
          /// <summary>[JsonName("wineAndSpirits")]</summary>
          [JsonName("wineAndSpirits")]
          WineAndSpirits,
          /// <summary>[JsonName("businessSuppliesAndEquipment")]</summary>
          [JsonName("businessSuppliesAndEquipment")]
          BusinessSuppliesAndEquipment,
          /// <summary>[JsonName("facilitiesServices")]</summary>
          [JsonName("facilitiesServices")]
          FacilitiesServices,
          /// <summary>[JsonName("humanResources")]</summary>
          [JsonName("humanResources")]
          HumanResources,
          /// <summary>[JsonName("managementConsulting")]</summary>
          [JsonName("managementConsulting")]
          ManagementConsulting,
          /// <summary>[JsonName("marketingAndAdvertising")]</summary>
          [JsonName("marketingAndAdvertising")]
          MarketingAndAdvertising,
          /// <summary>[JsonName("marketResearch")]</summary>
          [JsonName("marketResearch")]
          MarketResearch,
          /// <summary>[JsonName("outsourcing")]</summary>
          [JsonName("outsourcing")]
          Outsourcing,
          /// <summary>[JsonName("professionalTrainingCoaching")]</summary>
          [JsonName("professionalTrainingCoaching")]
          ProfessionalTrainingCoaching,
          /// <summary>[JsonName("publicRelationsAndCommunications")]</summary>
          [JsonName("publicRelationsAndCommunications")]
          PublicRelationsAndCommunications,
          /// <summary>[JsonName("securityAndInvestigations")]</summary>
          [JsonName("securityAndInvestigations")]
          SecurityAndInvestigations,
          /// <summary>[JsonName("staffingAndRecruiting")]</summary>
          [JsonName("staffingAndRecruiting")]
          StaffingAndRecruiting,
          /// <summary>[JsonName("educationManagement")]</summary>
          [JsonName("educationManagement")]
          EducationManagement,
          /// <summary>[JsonName("eLearning")]</summary>
          [JsonName("eLearning")]
          ELearning,
          /// <summary>[JsonName("higherEducation")]</summary>
          [JsonName("higherEducation")]
          HigherEducation,
          /// <summary>[JsonName("primarySecondaryEducation")]</summary>
          [JsonName("primarySecondaryEducation")]
          PrimarySecondaryEducation,
          /// <summary>[JsonName("research")]</summary>
          [JsonName("research")]
          Research,
          /// <summary>[JsonName("accounting")]</summary>
          [JsonName("accounting")]
          Accounting,
          /// <summary>[JsonName("banking")]</summary>
          [JsonName("banking")]
          Banking,
          /// <summary>[JsonName("capitalMarkets")]</summary>
          [JsonName("capitalMarkets")]
          CapitalMarkets,
          /// <summary>[JsonName("commercialRealEstate")]</summary>
          [JsonName("commercialRealEstate")]
          CommercialRealEstate,
          /// <summary>[JsonName("financialServices")]</summary>
          [JsonName("financialServices")]
          FinancialServices,
          /// <summary>[JsonName("insurance")]</summary>
          [JsonName("insurance")]
          Insurance,
          /// <summary>[JsonName("investmentBanking")]</summary>
          [JsonName("investmentBanking")]
          InvestmentBanking,
          /// <summary>[JsonName("investmentManagement")]</summary>
          [JsonName("investmentManagement")]
          InvestmentManagement,
          /// <summary>[JsonName("realEstate")]</summary>
          [JsonName("realEstate")]
          RealEstate,
          /// <summary>[JsonName("ventureCapitalPrivateEquity")]</summary>
          [JsonName("ventureCapitalPrivateEquity")]
          VentureCapitalPrivateEquity,
          /// <summary>[JsonName("executiveOfficeGovernmentAdministration")]</summary>
          [JsonName("executiveOfficeGovernmentAdministration")]
          ExecutiveOfficeGovernmentAdministration,
          /// <summary>[JsonName("governmentRelations")]</summary>
          [JsonName("governmentRelations")]
          GovernmentRelations,
          /// <summary>[JsonName("internationalAffairs")]</summary>
          [JsonName("internationalAffairs")]
          InternationalAffairs,
          /// <summary>[JsonName("judiciary")]</summary>
          [JsonName("judiciary")]
          Judiciary,
          /// <summary>[JsonName("lawEnforcement")]</summary>
          [JsonName("lawEnforcement")]
          LawEnforcement,
          /// <summary>[JsonName("legislativeOffice")]</summary>
          [JsonName("legislativeOffice")]
          LegislativeOffice,
          /// <summary>[JsonName("military")]</summary>
          [JsonName("military")]
          Military,
          /// <summary>[JsonName("politicalOrganization")]</summary>
          [JsonName("politicalOrganization")]
          PoliticalOrganization,
          /// <summary>[JsonName("publicPolicy")]</summary>
          [JsonName("publicPolicy")]
          PublicPolicy,
          /// <summary>[JsonName("publicSafety")]</summary>
          [JsonName("publicSafety")]
          PublicSafety,
          /// <summary>[JsonName("computerHardware")]</summary>
          [JsonName("computerHardware")]
          ComputerHardware,
          /// <summary>[JsonName("computerNetworking")]</summary>
          [JsonName("computerNetworking")]
          ComputerNetworking,
          /// <summary>[JsonName("computer")]</summary>
          [JsonName("computer")]
          Computer,
          /// <summary>[JsonName("networkSecurity")]</summary>
          [JsonName("networkSecurity")]
          NetworkSecurity,
          /// <summary>[JsonName("computerSoftware")]</summary>
          [JsonName("computerSoftware")]
          ComputerSoftware,
          /// <summary>[JsonName("defense")]</summary>
          [JsonName("defense")]
          Defense,
          /// <summary>[JsonName("space")]</summary>
          [JsonName("space")]
          Space,
          /// <summary>[JsonName("informationTechnologyAndServices")]</summary>
          [JsonName("informationTechnologyAndServices")]
          InformationTechnologyAndServices,
          /// <summary>[JsonName("internet")]</summary>
          [JsonName("internet")]
          Internet,
          /// <summary>[JsonName("nanotechnology")]</summary>
          [JsonName("nanotechnology")]
          Nanotechnology,
          /// <summary>[JsonName("semiconductors")]</summary>
          [JsonName("semiconductors")]
          Semiconductors,
          /// <summary>[JsonName("telecommunications")]</summary>
          [JsonName("telecommunications")]
          Telecommunications,
          /// <summary>[JsonName("wireless")]</summary>
          [JsonName("wireless")]
          Wireless,
          /// <summary>[JsonName("alternativeDisputeResolution")]</summary>
          [JsonName("alternativeDisputeResolution")]
          AlternativeDisputeResolution,
          /// <summary>[JsonName("lawPractice")]</summary>
          [JsonName("lawPractice")]
          LawPractice,
          /// <summary>[JsonName("legalServices")]</summary>
          [JsonName("legalServices")]
          LegalServices,
          /// <summary>[JsonName("automotive")]</summary>
          [JsonName("automotive")]
          Automotive,
          /// <summary>[JsonName("aviationAerospace")]</summary>
          [JsonName("aviationAerospace")]
          AviationAerospace,
          /// <summary>[JsonName("chemicals")]</summary>
          [JsonName("chemicals")]
          Chemicals,
          /// <summary>[JsonName("electricalElectronicManufacturing")]</summary>
          [JsonName("electricalElectronicManufacturing")]
          ElectricalElectronicManufacturing,
          /// <summary>[JsonName("glassCeramicsConcrete")]</summary>
          [JsonName("glassCeramicsConcrete")]
          GlassCeramicsConcrete,
          /// <summary>[JsonName("industrialAutomation")]</summary>
          [JsonName("industrialAutomation")]
          IndustrialAutomation,
          /// <summary>[JsonName("machinery")]</summary>
          [JsonName("machinery")]
          Machinery,
          /// <summary>[JsonName("mechanicalOrIndustrialEngineering")]</summary>
          [JsonName("mechanicalOrIndustrialEngineering")]
          MechanicalOrIndustrialEngineering,
          /// <summary>[JsonName("miningMetals")]</summary>
          [JsonName("miningMetals")]
          MiningMetals,
          /// <summary>[JsonName("oilEnergy")]</summary>
          [JsonName("oilEnergy")]
          OilEnergy,
          /// <summary>[JsonName("packagingAndContainers")]</summary>
          [JsonName("packagingAndContainers")]
          PackagingAndContainers,
          /// <summary>[JsonName("paperForestProducts")]</summary>
          [JsonName("paperForestProducts")]
          PaperForestProducts,
          /// <summary>[JsonName("plastics")]</summary>
          [JsonName("plastics")]
          Plastics,
          /// <summary>[JsonName("railroadManufacture")]</summary>
          [JsonName("railroadManufacture")]
          RailroadManufacture,
          /// <summary>[JsonName("renewablesEnvironment")]</summary>
          [JsonName("renewablesEnvironment")]
          RenewablesEnvironment,
          /// <summary>[JsonName("shipbuilding")]</summary>
          [JsonName("shipbuilding")]
          Shipbuilding,
          /// <summary>[JsonName("textiles")]</summary>
          [JsonName("textiles")]
          Textiles,
          /// <summary>[JsonName("utilities")]</summary>
          [JsonName("utilities")]
          Utilities,
          /// <summary>[JsonName("broadcastMedia")]</summary>
          [JsonName("broadcastMedia")]
          BroadcastMedia,
          /// <summary>[JsonName("mediaProduction")]</summary>
          [JsonName("mediaProduction")]
          MediaProduction,
          /// <summary>[JsonName("newspapers")]</summary>
          [JsonName("newspapers")]
          Newspapers,
          /// <summary>[JsonName("onlineMedia")]</summary>
          [JsonName("onlineMedia")]
          OnlineMedia,
          /// <summary>[JsonName("printing")]</summary>
          [JsonName("printing")]
          Printing,
          /// <summary>[JsonName("publishing")]</summary>
          [JsonName("publishing")]
          Publishing,
          /// <summary>[JsonName("writingAndEditing")]</summary>
          [JsonName("writingAndEditing")]
          WritingAndEditing,
          /// <summary>[JsonName("alternativeMedicine")]</summary>
          [JsonName("alternativeMedicine")]
          AlternativeMedicine,
          /// <summary>[JsonName("biotechnology")]</summary>
          [JsonName("biotechnology")]
          Biotechnology,
          /// <summary>[JsonName("healthWellnessAndFitness")]</summary>
          [JsonName("healthWellnessAndFitness")]
          HealthWellnessAndFitness,
          /// <summary>[JsonName("hospitalHealthCare")]</summary>
          [JsonName("hospitalHealthCare")]
          HospitalHealthCare,
          /// <summary>[JsonName("medicalDevices")]</summary>
          [JsonName("medicalDevices")]
          MedicalDevices,
          /// <summary>[JsonName("medicalPractice")]</summary>
          [JsonName("medicalPractice")]
          MedicalPractice,
          /// <summary>[JsonName("mentalHealthCare")]</summary>
          [JsonName("mentalHealthCare")]
          MentalHealthCare,
          /// <summary>[JsonName("pharmaceuticals")]</summary>
          [JsonName("pharmaceuticals")]
          Pharmaceuticals,
          /// <summary>[JsonName("veterinary")]</summary>
          [JsonName("veterinary")]
          Veterinary,
          /// <summary>[JsonName("organizationsAndNonProfit")]</summary>
          [JsonName("organizationsAndNonProfit")]
          OrganizationsAndNonProfit,
          /// <summary>[JsonName("fundRaising")]</summary>
          [JsonName("fundRaising")]
          FundRaising,
          /// <summary>[JsonName("internationalTradeAndDevelopment")]</summary>
          [JsonName("internationalTradeAndDevelopment")]
          InternationalTradeAndDevelopment,
          /// <summary>[JsonName("philanthropy")]</summary>
          [JsonName("philanthropy")]
          Philanthropy,
          /// <summary>[JsonName("programDevelopment")]</summary>
          [JsonName("programDevelopment")]
          ProgramDevelopment,
          /// <summary>[JsonName("thinkTanks")]</summary>
          [JsonName("thinkTanks")]
          ThinkTanks,
          /// <summary>[JsonName("computerGames")]</summary>
          [JsonName("computerGames")]
          ComputerGames,
          /// <summary>[JsonName("entertainment")]</summary>
          [JsonName("entertainment")]
          Entertainment,
          /// <summary>[JsonName("eventsServices")]</summary>
          [JsonName("eventsServices")]
          EventsServices,
          /// <summary>[JsonName("foodBeverages")]</summary>
          [JsonName("foodBeverages")]
          FoodBeverages,
          /// <summary>[JsonName("gamblingCasinos")]</summary>
          [JsonName("gamblingCasinos")]
          GamblingCasinos,
          /// <summary>[JsonName("hospitality")]</summary>
          [JsonName("hospitality")]
          Hospitality,
          /// <summary>[JsonName("leisureTravelTourism")]</summary>
          [JsonName("leisureTravelTourism")]
          LeisureTravelTourism,
          /// <summary>[JsonName("recreationalFacilitiesAndServices")]</summary>
          [JsonName("recreationalFacilitiesAndServices")]
          RecreationalFacilitiesAndServices,
          /// <summary>[JsonName("restaurants")]</summary>
          [JsonName("restaurants")]
          Restaurants,
          /// <summary>[JsonName("sports")]</summary>
          [JsonName("sports")]
          Sports,
          /// <summary>[JsonName("civicSocialOrganization")]</summary>
          [JsonName("civicSocialOrganization")]
          CivicSocialOrganization,
          /// <summary>[JsonName("consumerServices")]</summary>
          [JsonName("consumerServices")]
          ConsumerServices,
          /// <summary>[JsonName("environmentalServices")]</summary>
          [JsonName("environmentalServices")]
          EnvironmentalServices,
          /// <summary>[JsonName("individualFamilyServices")]</summary>
          [JsonName("individualFamilyServices")]
          IndividualFamilyServices,
          /// <summary>[JsonName("informationServices")]</summary>
          [JsonName("informationServices")]
          InformationServices,
          /// <summary>[JsonName("libraries")]</summary>
          [JsonName("libraries")]
          Libraries,
          /// <summary>[JsonName("religiousInstitutions")]</summary>
          [JsonName("religiousInstitutions")]
          ReligiousInstitutions,
          /// <summary>[JsonName("translationAndLocalization")]</summary>
          [JsonName("translationAndLocalization")]
          TranslationAndLocalization,
          /// <summary>[JsonName("airlinesAviation")]</summary>
          [JsonName("airlinesAviation")]
          AirlinesAviation,
          /// <summary>[JsonName("logisticsAndSupplyChain")]</summary>
          [JsonName("logisticsAndSupplyChain")]
          LogisticsAndSupplyChain,
          /// <summary>[JsonName("maritime")]</summary>
          [JsonName("maritime")]
          Maritime,
          /// <summary>[JsonName("packageFreightDelivery")]</summary>
          [JsonName("packageFreightDelivery")]
          PackageFreightDelivery,
          /// <summary>[JsonName("transportationTruckingRailroad")]</summary>
          [JsonName("transportationTruckingRailroad")]
          TransportationTruckingRailroad,
          /// <summary>[JsonName("warehousing")]</summary>
          [JsonName("warehousing")]
          Warehousing,
          /// <summary>[JsonName("volunteering")]</summary>
          [JsonName("volunteering")]
          Volunteering,
          /// <summary>[JsonName("other")]</summary>
          [JsonName("other")]
          Other,
     }


     /// <summary>
     /// Holds eight members, from Morningmist = 0 to Grape = 7, and an unassigned field reads as
     /// Morningmist. Every JsonName string is fully lowercase, while each member name capitalises
     /// only its first letter. For example, Orangecrush.ToString() returns "Orangecrush" but its
     /// attribute holds "orangecrush", so an ordinal, case-sensitive comparison between a member's
     /// name and its attribute string fails. A case-insensitive one succeeds. Adding a theme at the
     /// end keeps the existing integers; inserting one earlier shifts every later theme up by one.
     /// </summary>
     public enum Theme
     {
          /// <summary>[JsonName("morningmist")]</summary>
          [JsonName("morningmist")]
          Morningmist,
          /// <summary>[JsonName("pitchblack")]</summary>
          [JsonName("pitchblack")]
          Pitchblack,
          /// <summary>[JsonName("bubblegum")]</summary>
          [JsonName("bubblegum")]
          Bubblegum,
          /// <summary>[JsonName("aqua")]</summary>
          [JsonName("aqua")]
          Aqua,
          /// <summary>[JsonName("orangecrush")]</summary>
          [JsonName("orangecrush")]
          Orangecrush,
          /// <summary>[JsonName("midnight")]</summary>
          [JsonName("midnight")]
          Midnight,
          /// <summary>[JsonName("snowdust")]</summary>
          [JsonName("snowdust")]
          Snowdust,
          /// <summary>[JsonName("grape")]</summary>
          [JsonName("grape")]
          Grape,
     }


     /// <summary>
     /// Hour = 0, Day = 1 and Week = 2 are declared from the shortest span to the longest. An
     /// integer or enum comparison such as Day &lt; Week therefore agrees with span length, but
     /// only while this order is kept. An unassigned field reads as Hour. Any integer outside 0 to
     /// 2 can still be cast to this type without an error, and it then matches no member. The
     /// JsonName strings differ from the member names only in the case of the first letter.
     /// </summary>
     public enum TopURLType
     {
          /// <summary>[JsonName("hour")]</summary>
          [JsonName("hour")]
          Hour,
          /// <summary>[JsonName("day")]</summary>
          [JsonName("day")]
          Day,
          /// <summary>[JsonName("week")]</summary>
          [JsonName("week")]
          Week,
     }


     /// <summary>
     /// None = 0, Typing = 1, Typed = 2 and Closed = 3. Because None is the zero value, a freshly
     /// created or unassigned field of this type already reads as None with no extra setup. Code
     /// that relies on that default breaks if another member is placed before None. The JsonName
     /// strings are the member names in lowercase, so "typed" maps to Typed and "closed" to Closed.
     /// The enum only lists the states; it sets no order in which they may follow one another.
     /// </summary>
     public enum TypingStatus
     {
          /// <summary>[JsonName("none")]</summary>
          [JsonName("none")]
          None,
          /// <summary>[JsonName("typing")]</summary>
          [JsonName("typing")]
          Typing,
          /// <summary>[JsonName("typed")]</summary>
          [JsonName("typed")]
          Typed,
          /// <summary>[JsonName("closed")]</summary>
          [JsonName("closed")]
          Closed,
     }


     /// <summary>
     /// Aim = 0, Icq = 1, Sms = 2, Interop = 3 and Imserv = 4. There is no neutral member such as
     /// None or Unknown, so a field that is never assigned reads as Aim, and it cannot be told
     /// apart from one set to Aim on purpose. Each JsonName string is the member name in lowercase,
     /// such as "interop" for Interop. New kinds added at the end keep the current integers; an
     /// insertion anywhere else renumbers every later member.
     /// </summary>
     public enum UserType
     {
          /// <summary>[JsonName("aim")]</summary>
          [JsonName("aim")]
          Aim,
          /// <summary>[JsonName("icq")]</summary>
          [JsonName("icq")]
          Icq,
          /// <summary>[JsonName("sms")]</summary>
          [JsonName("sms")]
          Sms,
          /// <summary>[JsonName("interop")]</summary>
          [JsonName("interop")]
          Interop,
          /// <summary>[JsonName("imserv")]</summary>
          [JsonName("imserv")]
          Imserv,
     }


     /// <summary>
     /// C# identifiers cannot begin with a digit, so each member prefixes its digit with an
     /// underscore, while the JsonName string holds the bare digit. Implicit numbering from zero
     /// makes each member's integer equal its digit: (int)_3 is 3, matching "3". That match holds
     /// only while the members stay in this order with no gaps or insertions. For example, a new
     /// member placed before _0 would make _3 equal 4 while its attribute still reads "3".
     /// _3.ToString() returns "_3", not "3". Casting 7 or any higher integer gives a value with no
     /// name, and an unassigned field reads as _0.
     /// </summary>
     public enum VanityResultCodeValue
     {
          /// <summary>[JsonName("0")]</summary>
          [JsonName("0")]
          _0,
          /// <summary>[JsonName("1")]</summary>
          [JsonName("1")]
          _1,
          /// <summary>[JsonName("2")]</summary>
          [JsonName("2")]
          _2,
          /// <summary>[JsonName("3")]</summary>
          [JsonName("3")]
          _3,
          /// <summary>[JsonName("4")]</summary>
          [JsonName("4")]
          _4,
          /// <summary>[JsonName("5")]</summary>
          [JsonName("5")]
          _5,
          /// <summary>[JsonName("6")]</summary>
          [JsonName("6")]
          _6,
     }


     /// <summary>
     /// AscendingName = 0 and DescendingName = 1 sort by the same key in opposite directions, and
     /// this enum offers no other key. An unassigned field reads as AscendingName. The JsonName
     /// strings are the member names with a lowercase first letter, such as "descendingName". Any
     /// other integer cast to this type matches neither direction.
     /// </summary>
     public enum WatcherSortOrderType
     {
          /// <summary>[JsonName("ascendingName")]</summary>
          [JsonName("ascendingName")]
          AscendingName,
          /// <summary>[JsonName("descendingName")]</summary>
          [JsonName("descendingName")]
          DescendingName,
     }


     /// <summary>
     /// Standard = 0 and Mini = 1, so an unassigned field reads as Standard. The JsonName strings
     /// are the member names in lowercase, "standard" and "mini". Casting 2 or any other integer
     /// beyond these two gives an unnamed value without an error, and Enum.IsDefined returns false
     /// for it.
     /// </summary>
     public enum Wsize
     {
          /// <summary>[JsonName("standard")]</summary>
          [JsonName("standard")]
          Standard,
          /// <summary>[JsonName("mini")]</summary>
          [JsonName("mini")]
          Mini,
     }
}
