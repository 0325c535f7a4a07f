/*
 * Builds, on first use of the type, fixed tables of strings taken from UI's static members, one
 * array per profile or display field, plus four images loaded from the app package. The arrays are
 * static, and the instance properties hand out those same array objects, so every AppResouces
 * instance sees one set of tables; a caller that writes into a returned array changes it for all.
 * Each array's order is fixed, and m_Wim_Interests relies on that by taking an entry's index as
 * its code. The images come from GetImageFromResource, which yields an empty bitmap when a
 * resource cannot be found.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media.Imaging;

using TELDERIA.UI;
using TELDERIA.Server.Wim;

namespace TELDERIA.Localization
{
	public class AppResouces
	{
		/// <summary>
		/// One UI object, created during type initialization, which StringResources returns to
		/// every caller.
		/// </summary>
		private static readonly UI										m_StringResources		= new UI();
		/// <summary>
		/// Position is the value: 0 unknown, 1 male, 2 female. AgentRegStep1Page sends sex as its
		/// picker index plus one, so its 1 and 2 land on the male and female entries here.
		/// </summary>
		private static readonly string[]								m_Gender				= new string[] { UI.Wim_Gender_Unknown, UI.Wim_Gender_Male, UI.Wim_Gender_Female };
		/// <summary>
		/// Four entries at positions 0 to 3; code that looks a level up by index must stay in that
		/// range.
		/// </summary>
		private static readonly string[]								m_HideLevel				= new string[] { UI.Wim_HideLevel_None, UI.Wim_HideLevel_EmailsAndCellular, UI.Wim_HideLevel_AllExceptFln, UI.Wim_HideLevel_All };
		/// <summary>
		/// Twelve entries, Unknown at 0 through Other at 11; inserting one in the middle shifts
		/// every later position.
		/// </summary>
		private static readonly string[]								m_RelationshipStatus	= new string[] { UI.Wim_RelationshipStatus_Unknown, UI.Wim_RelationshipStatus_Single, UI.Wim_RelationshipStatus_Dating, UI.Wim_RelationshipStatus_LongTermRelationship, UI.Wim_RelationshipStatus_Engaged, UI.Wim_RelationshipStatus_Married, UI.Wim_RelationshipStatus_Divorced, UI.Wim_RelationshipStatus_Seperated, UI.Wim_RelationshipStatus_Widowed, UI.Wim_RelationshipStatus_OpenRelationship, UI.Wim_RelationshipStatus_AskMe, UI.Wim_RelationshipStatus_Other };
		/// <summary>
		/// Keeps Unknown (0) apart from NoAnswer (1), the same opening pair used by the religion,
		/// industry, sub-industry and hair arrays.
		/// </summary>
		private static readonly string[]								m_SexualOrientation		= new string[] { UI.Wim_SexualOrientation_Unknown, UI.Wim_SexualOrientation_NoAnswer, UI.Wim_SexualOrientation_Straight, UI.Wim_SexualOrientation_Gay, UI.Wim_SexualOrientation_BiSexual, UI.Wim_SexualOrientation_Lesbian, UI.Wim_SexualOrientation_Other };
		/// <summary>
		/// Five entries with NotSet at 0; Both sits at 3, after the two single choices.
		/// </summary>
		private static readonly string[]								m_MatchFlag				= new string[] { UI.Wim_MatchFlag_NotSet, UI.Wim_MatchFlag_Male, UI.Wim_MatchFlag_Female, UI.Wim_MatchFlag_Both, UI.Wim_MatchFlag_Camel };
		/// <summary>
		/// Besides topics, the tail of this list repeats the past-institute names also found in
		/// m_Wim_Institute, then group and organization kinds ending with OtherGroup. Because
		/// m_Wim_Interests takes codes from positions, any insertion or removal here renumbers
		/// every later Interest code.
		/// </summary>
		private static readonly string[]								m_Interest				= new string[] { UI.Wim_Interest_Unknown,UI.Wim_Interest_50s,UI.Wim_Interest_60s,UI.Wim_Interest_70s,UI.Wim_Interest_80s,UI.Wim_Interest_Adults,UI.Wim_Interest_Art,UI.Wim_Interest_Astronomy,UI.Wim_Interest_AudioAndVisual,UI.Wim_Interest_Business,UI.Wim_Interest_BusinessServices,UI.Wim_Interest_Cars,UI.Wim_Interest_CelebrityFans,UI.Wim_Interest_Clothing,UI.Wim_Interest_Collections,UI.Wim_Interest_Computers,UI.Wim_Interest_Culture,UI.Wim_Interest_Ecology,UI.Wim_Interest_Entertainment,UI.Wim_Interest_FinanceAndCorporate,UI.Wim_Interest_Fitness,UI.Wim_Interest_HealthAndBeauty,UI.Wim_Interest_Hobbies,UI.Wim_Interest_HomeAutomation,UI.Wim_Interest_HouseholdProducts,UI.Wim_Interest_Games,UI.Wim_Interest_Government,UI.Wim_Interest_IcqHelp,UI.Wim_Interest_Internet,UI.Wim_Interest_Lifestyle,UI.Wim_Interest_MailOrderCatalog,UI.Wim_Interest_Media,UI.Wim_Interest_MoviesAndTv,UI.Wim_Interest_Music,UI.Wim_Interest_Mystics,UI.Wim_Interest_NewsAndMedia,UI.Wim_Interest_Outdoors,UI.Wim_Interest_Parenting,UI.Wim_Interest_Parties,UI.Wim_Interest_PetsAndAnimals,UI.Wim_Interest_Politics,UI.Wim_Interest_Romance,UI.Wim_Interest_Publishing,UI.Wim_Interest_Religion,UI.Wim_Interest_RetailStores,UI.Wim_Interest_Science,UI.Wim_Interest_ScienceFiction,UI.Wim_Interest_Skills,UI.Wim_Interest_SocialScience,UI.Wim_Interest_Spiritual,UI.Wim_Interest_Space,UI.Wim_Interest_SportingAndAthletic,UI.Wim_Interest_Sports,UI.Wim_Interest_Travel,UI.Wim_Interest_Vehicles,UI.Wim_Interest_WebDesign,UI.Wim_Interest_Women,UI.Wim_Interest_Other,UI.Wim_Interest_ElementarySchool,UI.Wim_Interest_HighSchool,UI.Wim_Interest_College,UI.Wim_Interest_University,UI.Wim_Interest_Military,UI.Wim_Interest_PastWorkPlace,UI.Wim_Interest_PastOrganization,UI.Wim_Interest_OtherPast,UI.Wim_Interest_AlumniOrg,UI.Wim_Interest_CharityOrg,UI.Wim_Interest_ClubSocialOrg,UI.Wim_Interest_CommunityOrg,UI.Wim_Interest_CulturalOrg,UI.Wim_Interest_FanClubs,UI.Wim_Interest_FraternitySorority,UI.Wim_Interest_HobbyistsOrg,UI.Wim_Interest_InternationalOrg,UI.Wim_Interest_NatureEnvironmentOrg,UI.Wim_Interest_ProfessionalOrg,UI.Wim_Interest_ScientificTechnicalOrg,UI.Wim_Interest_SelfImprovementGroup,UI.Wim_Interest_SpiritualReligiousOrg,UI.Wim_Interest_SportsOrg,UI.Wim_Interest_SupportOrg,UI.Wim_Interest_TradeAndBusinessOrg,UI.Wim_Interest_Union,UI.Wim_Interest_VoluntaryOrg,UI.Wim_Interest_OtherGroup };
		/// <summary>
		/// Pairs each m_Interest string with its index cast to InterestCode. For example, index 0
		/// gets UI.Wim_Interest_Unknown with Code (InterestCode)0, and index 1 gets the 50s text
		/// with code 1. The text-to-code link therefore holds only while m_Interest lists its
		/// entries in InterestCode's numeric order. Static field initializers run top to bottom, so
		/// this line must stay below m_Interest; moved above it, m_Interest would still be null and
		/// type initialization would fail. ToArray builds the objects once, so every read of
		/// Wim_Interests returns the same Interest instances.
		/// </summary>
		private static readonly Interest[]								m_Wim_Interests			= Enumerable.Range( 0, m_Interest.Length ).Select( a => new Interest() { Text = m_Interest[a], Code = (InterestCode)a } ).ToArray();
		private static readonly string[]								m_Wim_Religion			= new string[] { UI.Wim_Religion_Unknown, UI.Wim_Religion_NoAnswer, UI.Wim_Religion_Agnostic, UI.Wim_Religion_Atheist, UI.Wim_Religion_Bahai, UI.Wim_Religion_Buddhist, UI.Wim_Religion_Christian, UI.Wim_Religion_Hindu, UI.Wim_Religion_Jain, UI.Wim_Religion_Jewish, UI.Wim_Religion_Muslim, UI.Wim_Religion_Mormon, UI.Wim_Religion_NeoPaganist, UI.Wim_Religion_Rastafarian, UI.Wim_Religion_Shinto, UI.Wim_Religion_Sikh, UI.Wim_Religion_SpiritualButNotReligious, UI.Wim_Religion_Unitarian, UI.Wim_Religion_Zoroastrian, UI.Wim_Religion_Other };
		/// <summary>
		/// Unlike most tables here, this one starts directly with Home at 0 and has no Unknown
		/// entry; m_Wim_Institute does the same.
		/// </summary>
		private static readonly string[]								m_Wim_PhoneType			= new string[] { UI.Wim_PhoneType_Home, UI.Wim_PhoneType_Work, UI.Wim_PhoneType_Mobile, UI.Wim_PhoneType_HomeFax, UI.Wim_PhoneType_WorkFax, UI.Wim_PhoneType_Other };
		private static readonly string[]								m_Wim_Industry			= new string[] { UI.Wim_Industry_Unknown, UI.Wim_Industry_NoAnswer, UI.Wim_Industry_Agriculture, UI.Wim_Industry_Arts, UI.Wim_Industry_Construction, UI.Wim_Industry_ConsumerGoods, UI.Wim_Industry_CorporateServices, UI.Wim_Industry_Education, UI.Wim_Industry_Finance, UI.Wim_Industry_Government, UI.Wim_Industry_HighTech, UI.Wim_Industry_Legal, UI.Wim_Industry_Manufacturing, UI.Wim_Industry_Media, UI.Wim_Industry_MedicalAndHealthCare, UI.Wim_Industry_NonProfitOrganizationManagement, UI.Wim_Industry_RecreationTravelAndEntertainment, UI.Wim_Industry_ServiceIndustry, UI.Wim_Industry_Transportation, UI.Wim_Industry_Other };
		/// <summary>
		/// Runs of entries follow the order of m_Wim_Industry: farming kinds first, then arts, then
		/// construction, and so on. Nothing in this class links a sub-industry to its industry,
		/// though; the array is one flat list indexed from 0.
		/// </summary>
		private static readonly string[]								m_Wim_SubIndustry		= new string[] { UI.Wim_SubIndustry_Unknown, UI.Wim_SubIndustry_NoAnswer, UI.Wim_SubIndustry_Dairy, UI.Wim_SubIndustry_Farming, UI.Wim_SubIndustry_Fishery, UI.Wim_SubIndustry_Ranching, UI.Wim_SubIndustry_Animation, UI.Wim_SubIndustry_ArtsAndCrafts, UI.Wim_SubIndustry_Design, UI.Wim_SubIndustry_FineArt, UI.Wim_SubIndustry_MotionPicturesAndFilm, UI.Wim_SubIndustry_MuseumsAndInstitutions, UI.Wim_SubIndustry_Music, UI.Wim_SubIndustry_PerformingArts, UI.Wim_SubIndustry_Photography, UI.Wim_SubIndustry_ArchitecturePlanning, UI.Wim_SubIndustry_BuildingMaterials, UI.Wim_SubIndustry_CivilEngineering, UI.Wim_SubIndustry_Construction, UI.Wim_SubIndustry_ApparelFashion, UI.Wim_SubIndustry_ConsumerElectronics, UI.Wim_SubIndustry_ConsumerGoods, UI.Wim_SubIndustry_Cosmetics, UI.Wim_SubIndustry_FoodProduction, UI.Wim_SubIndustry_Furniture, UI.Wim_SubIndustry_ImportAndExport, UI.Wim_SubIndustry_LuxuryGoodsJewelry, UI.Wim_SubIndustry_Retail, UI.Wim_SubIndustry_SportingGoods, UI.Wim_SubIndustry_Supermarkets, UI.Wim_SubIndustry_Tobacco, UI.Wim_SubIndustry_Wholesale, UI.Wim_SubIndustry_WineAndSpirits, UI.Wim_SubIndustry_BusinessSuppliesAndEquipment, UI.Wim_SubIndustry_FacilitiesServices, UI.Wim_SubIndustry_HumanResources, UI.Wim_SubIndustry_ManagementConsulting, UI.Wim_SubIndustry_MarketingAndAdvertising, UI.Wim_SubIndustry_MarketResearch, UI.Wim_SubIndustry_Outsourcing, UI.Wim_SubIndustry_ProfessionalTrainingCoaching, UI.Wim_SubIndustry_PublicRelationsAndCommunications, UI.Wim_SubIndustry_SecurityAndInvestigations, UI.Wim_SubIndustry_StaffingAndRecruiting, UI.Wim_SubIndustry_EducationManagement, UI.Wim_SubIndustry_ELearning, UI.Wim_SubIndustry_HigherEducation, UI.Wim_SubIndustry_PrimarySecondaryEducation, UI.Wim_SubIndustry_Research, UI.Wim_SubIndustry_Accounting, UI.Wim_SubIndustry_Banking, UI.Wim_SubIndustry_CapitalMarkets, UI.Wim_SubIndustry_CommercialRealEstate, UI.Wim_SubIndustry_FinancialServices, UI.Wim_SubIndustry_Insurance, UI.Wim_SubIndustry_InvestmentBanking, UI.Wim_SubIndustry_InvestmentManagement, UI.Wim_SubIndustry_RealEstate, UI.Wim_SubIndustry_VentureCapitalPrivateEquity, UI.Wim_SubIndustry_ExecutiveOfficeGovernmentAdministration, UI.Wim_SubIndustry_GovernmentRelations, UI.Wim_SubIndustry_InternationalAffairs, UI.Wim_SubIndustry_Judiciary, UI.Wim_SubIndustry_LawEnforcement, UI.Wim_SubIndustry_LegislativeOffice, UI.Wim_SubIndustry_Military, UI.Wim_SubIndustry_PoliticalOrganization, UI.Wim_SubIndustry_PublicPolicy, UI.Wim_SubIndustry_PublicSafety, UI.Wim_SubIndustry_ComputerHardware, UI.Wim_SubIndustry_ComputerNetworking, UI.Wim_SubIndustry_Computer, UI.Wim_SubIndustry_NetworkSecurity, UI.Wim_SubIndustry_ComputerSoftware, UI.Wim_SubIndustry_Defense, UI.Wim_SubIndustry_Space, UI.Wim_SubIndustry_InformationTechnologyAndServices, UI.Wim_SubIndustry_Internet, UI.Wim_SubIndustry_Nanotechnology, UI.Wim_SubIndustry_Semiconductors, UI.Wim_SubIndustry_Telecommunications, UI.Wim_SubIndustry_Wireless, UI.Wim_SubIndustry_AlternativeDisputeResolution, UI.Wim_SubIndustry_LawPractice, UI.Wim_SubIndustry_LegalServices, UI.Wim_SubIndustry_Automotive, UI.Wim_SubIndustry_AviationAerospace, UI.Wim_SubIndustry_Chemicals, UI.Wim_SubIndustry_ElectricalElectronicManufacturing, UI.Wim_SubIndustry_GlassCeramicsConcrete, UI.Wim_SubIndustry_IndustrialAutomation, UI.Wim_SubIndustry_Machinery, UI.Wim_SubIndustry_MechanicalOrIndustrialEngineering, UI.Wim_SubIndustry_MiningMetals, UI.Wim_SubIndustry_OilEnergy, UI.Wim_SubIndustry_PackagingAndContainers, UI.Wim_SubIndustry_PaperForestProducts, UI.Wim_SubIndustry_Plastics, UI.Wim_SubIndustry_RailroadManufacture, UI.Wim_SubIndustry_RenewablesEnvironment, UI.Wim_SubIndustry_Shipbuilding, UI.Wim_SubIndustry_Textiles, UI.Wim_SubIndustry_Utilities, UI.Wim_SubIndustry_BroadcastMedia, UI.Wim_SubIndustry_MediaProduction, UI.Wim_SubIndustry_Newspapers, UI.Wim_SubIndustry_OnlineMedia, UI.Wim_SubIndustry_Printing, UI.Wim_SubIndustry_Publishing, UI.Wim_SubIndustry_WritingAndEditing, UI.Wim_SubIndustry_AlternativeMedicine, UI.Wim_SubIndustry_Biotechnology, UI.Wim_SubIndustry_HealthWellnessAndFitness, UI.Wim_SubIndustry_HospitalHealthCare, UI.Wim_SubIndustry_MedicalDevices, UI.Wim_SubIndustry_MedicalPractice, UI.Wim_SubIndustry_MentalHealthCare, UI.Wim_SubIndustry_Pharmaceuticals, UI.Wim_SubIndustry_Veterinary, UI.Wim_SubIndustry_OrganizationsAndNonProfit, UI.Wim_SubIndustry_FundRaising, UI.Wim_SubIndustry_InternationalTradeAndDevelopment, UI.Wim_SubIndustry_Philanthropy, UI.Wim_SubIndustry_ProgramDevelopment, UI.Wim_SubIndustry_ThinkTanks, UI.Wim_SubIndustry_ComputerGames, UI.Wim_SubIndustry_Entertainment, UI.Wim_SubIndustry_EventsServices, UI.Wim_SubIndustry_FoodBeverages, UI.Wim_SubIndustry_GamblingCasinos, UI.Wim_SubIndustry_Hospitality, UI.Wim_SubIndustry_LeisureTravelTourism, UI.Wim_SubIndustry_RecreationalFacilitiesAndServices, UI.Wim_SubIndustry_Restaurants, UI.Wim_SubIndustry_Sports, UI.Wim_SubIndustry_CivicSocialOrganization, UI.Wim_SubIndustry_ConsumerServices, UI.Wim_SubIndustry_EnvironmentalServices, UI.Wim_SubIndustry_IndividualFamilyServices, UI.Wim_SubIndustry_InformationServices, UI.Wim_SubIndustry_Libraries, UI.Wim_SubIndustry_ReligiousInstitutions, UI.Wim_SubIndustry_TranslationAndLocalization, UI.Wim_SubIndustry_AirlinesAviation, UI.Wim_SubIndustry_LogisticsAndSupplyChain, UI.Wim_SubIndustry_Maritime, UI.Wim_SubIndustry_PackageFreightDelivery, UI.Wim_SubIndustry_TransportationTruckingRailroad, UI.Wim_SubIndustry_Warehousing, UI.Wim_SubIndustry_Volunteering, UI.Wim_SubIndustry_Other };
		/// <summary>
		/// Starts with Unknown at 0 but has no NoAnswer entry, so positions from 1 on are one lower
		/// than in the arrays that have both.
		/// </summary>
		private static readonly string[]								m_Wim_Education			= new string[] { UI.Wim_Education_Unknown, UI.Wim_Education_Elementry, UI.Wim_Education_HighSchool, UI.Wim_Education_Collage, UI.Wim_Education_AssociatedDegree, UI.Wim_Education_BachelorsDegree, UI.Wim_Education_MastersDegree, UI.Wim_Education_Phd, UI.Wim_Education_PostDoctoral };
		private static readonly string[]								m_Wim_Institute			= new string[] { UI.Wim_Institute_ElementarySchool, UI.Wim_Institute_HighSchool, UI.Wim_Institute_College, UI.Wim_Institute_University, UI.Wim_Institute_Military, UI.Wim_Institute_PastWorkPlace, UI.Wim_Institute_PastOrganization, UI.Wim_Institute_OtherPast };
		private static readonly string[]								m_Wim_HairCode			= new string[] { UI.Wim_HairColor_Unknown, UI.Wim_HairColor_NoAnswer, UI.Wim_HairColor_Auburn, UI.Wim_HairColor_Black, UI.Wim_HairColor_Blonde, UI.Wim_HairColor_LightBrown, UI.Wim_HairColor_DarkBrown, UI.Wim_HairColor_Red, UI.Wim_HairColor_Gray, UI.Wim_HairColor_SaltPepper, UI.Wim_HairColor_Bald, UI.Wim_HairColor_ChangesOften, UI.Wim_HairColor_Other };
		/// <summary>
		/// Three list layouts, Grouped at 0; ContactStyle below holds two entries, Classic at 0.
		/// </summary>
		private static readonly string[]								m_ContactListStyle		= new string[] { UI.ContactListStyle_Grouped, UI.ContactListStyle_Plain, UI.ContactListStyle_FullTree };
		private static readonly string[]								m_ContactStyle			= new string[] { UI.ContactStyle_Classic, UI.ContactStyle_Tomb };
		/// <summary>
		/// Internal, unlike the other tables, and exposed by no property here, so other classes in
		/// the assembly read it directly. It holds four states in the order none, typing, typed,
		/// closed.
		/// </summary>
		internal static readonly string[]								m_WimTypingStatusList	= new string[] { UI.WimTypingStatusNone, UI.WimTypingStatusTyping, UI.WimTypingStatusTyped, UI.WimTypingStatusClosed };
		/// <summary>
		/// Loaded during type initialization, so each image is read from the package once and then
		/// shared. The relative path, with its backslash separator, goes unchanged to
		/// GetImageFromResource.
		/// </summary>
		public static readonly BitmapImage								CollapsedTreeGroup		= GetImageFromResource( "Images\\CollapsedGroup.png" );
		public static readonly BitmapImage								ExpandedTreeGroup		= GetImageFromResource( "Images\\ExpandedGroup.png" );
		/// <summary>
		/// The ICQ status images follow the same pattern. If a file is absent, the field holds an
		/// empty bitmap instead of type initialization failing.
		/// </summary>
		public static readonly BitmapImage								IcqOnline				= GetImageFromResource( "Images\\icq_status_online.png" );
		public static readonly BitmapImage								IcqOffline				= GetImageFromResource( "Images\\icq_status_offline.png" );

		public AppResouces() { }

		public static void								LoadResources() { }
		/// <summary>
		/// These three forward to static members of SmileElement, Country and Language on each
		/// read, so that data is owned there and not cached in this class.
		/// </summary>
		public IEnumerable<SmileElement>				Smiles					{ get { return SmileElement.ToolbarSmiles; } }
		public Country[]								Countries				{ get { return Country.Countries; } }
		public Country[]								CountryCodes			{ get { return Country.CountryCodes; } }
		public Language[]								Languages				{ get { return Language.Languages; } }
		/// <summary>
		/// Returns the same UI object to every caller and every instance.
		/// </summary>
		public UI										StringResources			{ get { return m_StringResources; } }
		public string[]									Gender					{ get { return m_Gender; } }
		public string[]									HideLevel				{ get { return m_HideLevel;	} }
		public string[]									RelationshipStatus		{ get { return m_RelationshipStatus; } }
		public string[]									SexualOrientation		{ get { return m_SexualOrientation; } }
		public string[]									MatchFlag				{ get { return m_MatchFlag; } }
		/// <summary>
		/// Interest gives the raw strings and Wim_Interests gives them wrapped with codes. Both
		/// come from m_Interest, so position n in one matches Code n in the other.
		/// </summary>
		public string[]									Interest				{ get { return m_Interest; } }
		public Interest[]								Wim_Interests			{ get { return m_Wim_Interests; } }
		public string[]									Wim_Religion			{ get { return m_Wim_Religion; } }
		public string[]									Wim_PhoneType			{ get { return m_Wim_PhoneType; } }
		public string[]									Wim_Industry			{ get { return m_Wim_Industry; } }
		public string[]									Wim_SubIndustry			{ get { return m_Wim_SubIndustry; } }
		public string[]									Wim_Education			{ get { return m_Wim_Education; } }
		public string[]									Wim_Institute			{ get { return m_Wim_Institute; } }
		public string[]									Wim_HairCode			{ get { return m_Wim_HairCode; } }
		public string[]									ContactListStyle		{ get { return m_ContactListStyle; } }
		public string[]									ContactStyle			{ get { return m_ContactStyle; } }

		/// <summary>
		/// Resolves uri relative to the app package through Application.GetResourceStream and
		/// decodes the stream into a new BitmapImage. When the lookup yields null or a null Stream,
		/// the bitmap comes back with no source set, so callers get an empty image and never null.
		/// </summary>
		public static BitmapImage						GetImageFromResource( string uri )
		{
			var bmp = new BitmapImage();
			var source = Application.GetResourceStream( new Uri( uri, UriKind.Relative ) );
			// Either null means there is nothing to decode; skipping SetSource keeps the method
			// from throwing on a missing file.
			if( source!=null && source.Stream!=null )
				bmp.SetSource( source.Stream );
			return bmp;
		}
	}
}
