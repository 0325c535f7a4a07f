namespace TELDERIA.Localization {
    
    
    /// <summary>
    ///   Класс ресурса со строгой типизацией для поиска локализованных строк и пр.
    /// </summary>
    // Этот класс был автоматически создан при помощи StronglyTypedResourceBuilder
    // с помощью таких средств, как ResGen или Visual Studio.
    // Чтобы добавить или удалить член, измените файл .ResX и снова запустите ResGen
    // с параметром /str или полностью перестройте свой проект VS.
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    public class Languages {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Languages() {
        }
        
        /// <summary>
        ///   Возвращает кэшированный экземпляр ResourceManager, использованный этим классом.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("TELDERIA.Localization.Languages", typeof(Languages).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Переопределяет текущее свойство CurrentUICulture для всех
        ///   обращений к ресурсу с помощью этого класса ресурса со строгой типизацией.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Afar.
        /// </summary>
        public static string AAR {
            get {
                return ResourceManager.GetString("AAR", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Abkhazian.
        /// </summary>
        public static string ABK {
            get {
                return ResourceManager.GetString("ABK", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Achinese.
        /// </summary>
        public static string ACE {
            get {
                return ResourceManager.GetString("ACE", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Acoli.
        /// </summary>
        public static string ACH {
            get {
                return ResourceManager.GetString("ACH", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Adangme.
        /// </summary>
        public static string ADA {
            get {
                return ResourceManager.GetString("ADA", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Adyghe.
        /// </summary>
        public static string ADY {
            get {
                return ResourceManager.GetString("ADY", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Afro-Asiatic languages.
        /// </summary>
        public static string AFA {
            get {
                return ResourceManager.GetString("AFA", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Afrihili.
        /// </summary>
        public static string AFH {
            get {
                return ResourceManager.GetString("AFH", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Afrikaans.
        /// </summary>
        public static string AFR {
            get {
                return ResourceManager.GetString("AFR", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Ainu.
        /// </summary>
        public static string AIN {
            get {
                return ResourceManager.GetString("AIN", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Akan.
        /// </summary>
        public static string AKA {
            get {
                return ResourceManager.GetString("AKA", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Akkadian.
        /// </summary>
        public static string AKK {
            get {
                return ResourceManager.GetString("AKK", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Albanian.
        /// </summary>
        public static string ALB {
            get {
                return ResourceManager.GetString("ALB", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Aleut.
        /// </summary>
        public static string ALE {
            get {
                return ResourceManager.GetString("ALE", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Algonquian languages.
        /// </summary>
        public static string ALG {
            get {
                return ResourceManager.GetString("ALG", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Southern Altai.
        /// </summary>
        public static string ALT {
            get {
                return ResourceManager.GetString("ALT", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Amharic.
        /// </summary>
        public static string AMH {
            get {
                return ResourceManager.GetString("AMH", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на English, Old (ca.450-1100).
        /// </summary>
        public static string ANG {
            get {
                return ResourceManager.GetString("ANG", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Angika.
        /// </summary>
        public static string ANP {
            get {
                return ResourceManager.GetString("ANP", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Apache languages.
        /// </summary>
        public static string APA {
            get {
                return ResourceManager.GetString("APA", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Arabic.
        /// </summary>
        public static string ARA {
            get {
                return ResourceManager.GetString("ARA", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Official Aramaic (700-300 BCE); Imperial Aramaic (700-300 BCE).
        /// </summary>
        public static string ARC {
            get {
                return ResourceManager.GetString("ARC", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Aragonese.
        /// </summary>
        public static string ARG {
            get {
                return ResourceManager.GetString("ARG", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Armenian.
        /// </summary>
        public static string ARM {
            get {
                return ResourceManager.GetString("ARM", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Mapudungun; Mapuche.
        /// </summary>
        public static string ARN {
            get {
                return ResourceManager.GetString("ARN", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Arapaho.
        /// </summary>
        public static string ARP {
            get {
                return ResourceManager.GetString("ARP", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Artificial languages.
        /// </summary>
        public static string ART {
            get {
                return ResourceManager.GetString("ART", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Arawak.
        /// </summary>
        public static string ARW {
            get {
                return ResourceManager.GetString("ARW", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Assamese.
        /// </summary>
        public static string ASM {
            get {
                return ResourceManager.GetString("ASM", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Asturian; Bable; Leonese; Asturleonese.
        /// </summary>
        public static string AST {
            get {
                return ResourceManager.GetString("AST", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Athapascan languages.
        /// </summary>
        public static string ATH {
            get {
                return ResourceManager.GetString("ATH", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Australian languages.
        /// </summary>
        public static string AUS {
            get {
                return ResourceManager.GetString("AUS", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Avaric.
        /// </summary>
        public static string AVA {
            get {
                return ResourceManager.GetString("AVA", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Avestan.
        /// </summary>
        public static string AVE {
            get {
                return ResourceManager.GetString("AVE", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Awadhi.
        /// </summary>
        public static string AWA {
            get {
                return ResourceManager.GetString("AWA", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Aymara.
        /// </summary>
        public static string AYM {
            get {
                return ResourceManager.GetString("AYM", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Azerbaijani.
        /// </summary>
        public static string AZE {
            get {
                return ResourceManager.GetString("AZE", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Banda languages.
        /// </summary>
        public static string BAD {
            get {
                return ResourceManager.GetString("BAD", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Bamileke languages.
        /// </summary>
        public static string BAI {
            get {
                return ResourceManager.GetString("BAI", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Bashkir.
        /// </summary>
        public static string BAK {
            get {
                return ResourceManager.GetString("BAK", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Baluchi.
        /// </summary>
        public static string BAL {
            get {
                return ResourceManager.GetString("BAL", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Bambara.
        /// </summary>
        public static string BAM {
            get {
                return ResourceManager.GetString("BAM", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Balinese.
        /// </summary>
        public static string BAN {
            get {
                return ResourceManager.GetString("BAN", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Basque.
        /// </summary>
        public static string BAQ {
            get {
                return ResourceManager.GetString("BAQ", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Basa.
        /// </summary>
        public static string BAS {
            get {
                return ResourceManager.GetString("BAS", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Baltic languages.
        /// </summary>
        public static string BAT {
            get {
                return ResourceManager.GetString("BAT", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Beja; Bedawiyet.
        /// </summary>
        public static string BEJ {
            get {
                return ResourceManager.GetString("BEJ", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Belarusian.
        /// </summary>
        public static string BEL {
            get {
                return ResourceManager.GetString("BEL", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Bemba.
        /// </summary>
        public static string BEM {
            get {
                return ResourceManager.GetString("BEM", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Bengali.
        /// </summary>
        public static string BEN {
            get {
                return ResourceManager.GetString("BEN", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Berber languages.
        /// </summary>
        public static string BER {
            get {
                return ResourceManager.GetString("BER", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Bhojpuri.
        /// </summary>
        public static string BHO {
            get {
                return ResourceManager.GetString("BHO", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Bihari languages.
        /// </summary>
        public static string BIH {
            get {
                return ResourceManager.GetString("BIH", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Bikol.
        /// </summary>
        public static string BIK {
            get {
                return ResourceManager.GetString("BIK", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Bini; Edo.
        /// </summary>
        public static string BIN {
            get {
                return ResourceManager.GetString("BIN", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Bislama.
        /// </summary>
        public static string BIS {
            get {
                return ResourceManager.GetString("BIS", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Siksika.
        /// </summary>
        public static string BLA {
            get {
                return ResourceManager.GetString("BLA", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Bantu languages.
        /// </summary>
        public static string BNT {
            get {
                return ResourceManager.GetString("BNT", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Tibetan.
        /// </summary>
        public static string BOD {
            get {
                return ResourceManager.GetString("BOD", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Bosnian.
        /// </summary>
        public static string BOS {
            get {
                return ResourceManager.GetString("BOS", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Braj.
        /// </summary>
        public static string BRA {
            get {
                return ResourceManager.GetString("BRA", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Breton.
        /// </summary>
        public static string BRE {
            get {
                return ResourceManager.GetString("BRE", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Batak languages.
        /// </summary>
        public static string BTK {
            get {
                return ResourceManager.GetString("BTK", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Buriat.
        /// </summary>
        public static string BUA {
            get {
                return ResourceManager.GetString("BUA", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Buginese.
        /// </summary>
        public static string BUG {
            get {
                return ResourceManager.GetString("BUG", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Bulgarian.
        /// </summary>
        public static string BUL {
            get {
                return ResourceManager.GetString("BUL", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Burmese.
        /// </summary>
        public static string BUR {
            get {
                return ResourceManager.GetString("BUR", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Blin; Bilin.
        /// </summary>
        public static string BYN {
            get {
                return ResourceManager.GetString("BYN", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Caddo.
        /// </summary>
        public static string CAD {
            get {
                return ResourceManager.GetString("CAD", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Central American Indian languages.
        /// </summary>
        public static string CAI {
            get {
                return ResourceManager.GetString("CAI", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Galibi Carib.
        /// </summary>
        public static string CAR {
            get {
                return ResourceManager.GetString("CAR", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Catalan; Valencian.
        /// </summary>
        public static string CAT {
            get {
                return ResourceManager.GetString("CAT", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Caucasian languages.
        /// </summary>
        public static string CAU {
            get {
                return ResourceManager.GetString("CAU", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Cebuano.
        /// </summary>
        public static string CEB {
            get {
                return ResourceManager.GetString("CEB", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Celtic languages.
        /// </summary>
        public static string CEL {
            get {
                return ResourceManager.GetString("CEL", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Czech.
        /// </summary>
        public static string CES {
            get {
                return ResourceManager.GetString("CES", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Chamorro.
        /// </summary>
        public static string CHA {
            get {
                return ResourceManager.GetString("CHA", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Chibcha.
        /// </summary>
        public static string CHB {
            get {
                return ResourceManager.GetString("CHB", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Chechen.
        /// </summary>
        public static string CHE {
            get {
                return ResourceManager.GetString("CHE", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Chagatai.
        /// </summary>
        public static string CHG {
            get {
                return ResourceManager.GetString("CHG", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Chinese.
        /// </summary>
        public static string CHI {
            get {
                return ResourceManager.GetString("CHI", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Chuukese.
        /// </summary>
        public static string CHK {
            get {
                return ResourceManager.GetString("CHK", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Mari.
        /// </summary>
        public static string CHM {
            get {
                return ResourceManager.GetString("CHM", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Chinook jargon.
        /// </summary>
        public static string CHN {
            get {
                return ResourceManager.GetString("CHN", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Choctaw.
        /// </summary>
        public static string CHO {
            get {
                return ResourceManager.GetString("CHO", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Chipewyan.
        /// </summary>
        public static string CHP {
            get {
                return ResourceManager.GetString("CHP", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Cherokee.
        /// </summary>
        public static string CHR {
            get {
                return ResourceManager.GetString("CHR", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Church Slavic; Old Slavonic; Church Slavonic.
        /// </summary>
        public static string CHU {
            get {
                return ResourceManager.GetString("CHU", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Chuvash.
        /// </summary>
        public static string CHV {
            get {
                return ResourceManager.GetString("CHV", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Cheyenne.
        /// </summary>
        public static string CHY {
            get {
                return ResourceManager.GetString("CHY", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Chamic languages.
        /// </summary>
        public static string CMC {
            get {
                return ResourceManager.GetString("CMC", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Coptic.
        /// </summary>
        public static string COP {
            get {
                return ResourceManager.GetString("COP", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Cornish.
        /// </summary>
        public static string COR {
            get {
                return ResourceManager.GetString("COR", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Corsican.
        /// </summary>
        public static string COS {
            get {
                return ResourceManager.GetString("COS", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Creoles and pidgins, English based.
        /// </summary>
        public static string CPE {
            get {
                return ResourceManager.GetString("CPE", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Creoles and pidgins, French-based.
        /// </summary>
        public static string CPF {
            get {
                return ResourceManager.GetString("CPF", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Creoles and pidgins, Portuguese-based.
        /// </summary>
        public static string CPP {
            get {
                return ResourceManager.GetString("CPP", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Cree.
        /// </summary>
        public static string CRE {
            get {
                return ResourceManager.GetString("CRE", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Crimean Tatar; Crimean Turkish.
        /// </summary>
        public static string CRH {
            get {
                return ResourceManager.GetString("CRH", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Creoles and pidgins.
        /// </summary>
        public static string CRP {
            get {
                return ResourceManager.GetString("CRP", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Kashubian.
        /// </summary>
        public static string CSB {
            get {
                return ResourceManager.GetString("CSB", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Cushitic languages.
        /// </summary>
        public static string CUS {
            get {
                return ResourceManager.GetString("CUS", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Welsh.
        /// </summary>
        public static string CYM {
            get {
                return ResourceManager.GetString("CYM", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Czech.
        /// </summary>
        public static string CZE {
            get {
                return ResourceManager.GetString("CZE", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Dakota.
        /// </summary>
        public static string DAK {
            get {
                return ResourceManager.GetString("DAK", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Danish.
        /// </summary>
        public static string DAN {
            get {
                return ResourceManager.GetString("DAN", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Dargwa.
        /// </summary>
        public static string DAR {
            get {
                return ResourceManager.GetString("DAR", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Land Dayak languages.
        /// </summary>
        public static string DAY {
            get {
                return ResourceManager.GetString("DAY", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Delaware.
        /// </summary>
        public static string DEL {
            get {
                return ResourceManager.GetString("DEL", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Slave (Athapascan).
        /// </summary>
        public static string DEN {
            get {
                return ResourceManager.GetString("DEN", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Dogrib.
        /// </summary>
        public static string DGR {
            get {
                return ResourceManager.GetString("DGR", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Dinka.
        /// </summary>
        public static string DIN {
            get {
                return ResourceManager.GetString("DIN", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Divehi; Dhivehi; Maldivian.
        /// </summary>
        public static string DIV {
            get {
                return ResourceManager.GetString("DIV", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Dogri.
        /// </summary>
        public static string DOI {
            get {
                return ResourceManager.GetString("DOI", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Dravidian languages.
        /// </summary>
        public static string DRA {
            get {
                return ResourceManager.GetString("DRA", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Lower Sorbian.
        /// </summary>
        public static string DSB {
            get {
                return ResourceManager.GetString("DSB", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Duala.
        /// </summary>
        public static string DUA {
            get {
                return ResourceManager.GetString("DUA", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Dutch, Middle (ca.1050-1350).
        /// </summary>
        public static string DUM {
            get {
                return ResourceManager.GetString("DUM", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Dutch; Flemish.
        /// </summary>
        public static string DUT {
            get {
                return ResourceManager.GetString("DUT", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Dyula.
        /// </summary>
        public static string DYU {
            get {
                return ResourceManager.GetString("DYU", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Dzongkha.
        /// </summary>
        public static string DZO {
            get {
                return ResourceManager.GetString("DZO", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Efik.
        /// </summary>
        public static string EFI {
            get {
                return ResourceManager.GetString("EFI", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Egyptian (Ancient).
        /// </summary>
        public static string EGY {
            get {
                return ResourceManager.GetString("EGY", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Ekajuk.
        /// </summary>
        public static string EKA {
            get {
                return ResourceManager.GetString("EKA", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Greek, Modern (1453-).
        /// </summary>
        public static string ELL {
            get {
                return ResourceManager.GetString("ELL", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Elamite.
        /// </summary>
        public static string ELX {
            get {
                return ResourceManager.GetString("ELX", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на English.
        /// </summary>
        public static string ENG {
            get {
                return ResourceManager.GetString("ENG", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на English, Middle (1100-1500).
        /// </summary>
        public static string ENM {
            get {
                return ResourceManager.GetString("ENM", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Esperanto.
        /// </summary>
        public static string EPO {
            get {
                return ResourceManager.GetString("EPO", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Estonian.
        /// </summary>
        public static string EST {
            get {
                return ResourceManager.GetString("EST", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Basque.
        /// </summary>
        public static string EUS {
            get {
                return ResourceManager.GetString("EUS", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Ewe.
        /// </summary>
        public static string EWE {
            get {
                return ResourceManager.GetString("EWE", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Ewondo.
        /// </summary>
        public static string EWO {
            get {
                return ResourceManager.GetString("EWO", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Fang.
        /// </summary>
        public static string FAN {
            get {
                return ResourceManager.GetString("FAN", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Faroese.
        /// </summary>
        public static string FAO {
            get {
                return ResourceManager.GetString("FAO", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Persian.
        /// </summary>
        public static string FAS {
            get {
                return ResourceManager.GetString("FAS", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Fanti.
        /// </summary>
        public static string FAT {
            get {
                return ResourceManager.GetString("FAT", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Fijian.
        /// </summary>
        public static string FIJ {
            get {
                return ResourceManager.GetString("FIJ", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Filipino; Pilipino.
        /// </summary>
        public static string FIL {
            get {
                return ResourceManager.GetString("FIL", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Finnish.
        /// </summary>
        public static string FIN {
            get {
                return ResourceManager.GetString("FIN", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Finno-Ugrian languages.
        /// </summary>
        public static string FIU {
            get {
                return ResourceManager.GetString("FIU", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Fon.
        /// </summary>
        public static string FON {
            get {
                return ResourceManager.GetString("FON", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на French.
        /// </summary>
        public static string FRA {
            get {
                return ResourceManager.GetString("FRA", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на French.
        /// </summary>
        public static string FRE {
            get {
                return ResourceManager.GetString("FRE", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на French, Middle (ca.1400-1800).
        /// </summary>
        public static string FRM {
            get {
                return ResourceManager.GetString("FRM", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на French, Old (ca.842-1400).
        /// </summary>
        public static string FRO {
            get {
                return ResourceManager.GetString("FRO", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Northern Frisian.
        /// </summary>
        public static string FRR {
            get {
                return ResourceManager.GetString("FRR", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Eastern Frisian.
        /// </summary>
        public static string FRS {
            get {
                return ResourceManager.GetString("FRS", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Western Frisian.
        /// </summary>
        public static string FRY {
            get {
                return ResourceManager.GetString("FRY", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Fulah.
        /// </summary>
        public static string FUL {
            get {
                return ResourceManager.GetString("FUL", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Friulian.
        /// </summary>
        public static string FUR {
            get {
                return ResourceManager.GetString("FUR", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Ga.
        /// </summary>
        public static string GAA {
            get {
                return ResourceManager.GetString("GAA", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Gayo.
        /// </summary>
        public static string GAY {
            get {
                return ResourceManager.GetString("GAY", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Gbaya.
        /// </summary>
        public static string GBA {
            get {
                return ResourceManager.GetString("GBA", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Germanic languages.
        /// </summary>
        public static string GEM {
            get {
                return ResourceManager.GetString("GEM", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Georgian.
        /// </summary>
        public static string GEO {
            get {
                return ResourceManager.GetString("GEO", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на German.
        /// </summary>
        public static string GER {
            get {
                return ResourceManager.GetString("GER", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Geez.
        /// </summary>
        public static string GEZ {
            get {
                return ResourceManager.GetString("GEZ", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Gilbertese.
        /// </summary>
        public static string GIL {
            get {
                return ResourceManager.GetString("GIL", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Scottish Gaelic; Gaelic.
        /// </summary>
        public static string GLA {
            get {
                return ResourceManager.GetString("GLA", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Irish.
        /// </summary>
        public static string GLE {
            get {
                return ResourceManager.GetString("GLE", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Galician.
        /// </summary>
        public static string GLG {
            get {
                return ResourceManager.GetString("GLG", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Manx.
        /// </summary>
        public static string GLV {
            get {
                return ResourceManager.GetString("GLV", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на German, Middle High (ca.1050-1500).
        /// </summary>
        public static string GMH {
            get {
                return ResourceManager.GetString("GMH", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на German, Old High (ca.750-1050).
        /// </summary>
        public static string GOH {
            get {
                return ResourceManager.GetString("GOH", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Gondi.
        /// </summary>
        public static string GON {
            get {
                return ResourceManager.GetString("GON", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Gorontalo.
        /// </summary>
        public static string GOR {
            get {
                return ResourceManager.GetString("GOR", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Gothic.
        /// </summary>
        public static string GOT {
            get {
                return ResourceManager.GetString("GOT", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Grebo.
        /// </summary>
        public static string GRB {
            get {
                return ResourceManager.GetString("GRB", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Greek, Ancient (to 1453).
        /// </summary>
        public static string GRC {
            get {
                return ResourceManager.GetString("GRC", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Greek, Modern (1453-).
        /// </summary>
        public static string GRE {
            get {
                return ResourceManager.GetString("GRE", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Guarani.
        /// </summary>
        public static string GRN {
            get {
                return ResourceManager.GetString("GRN", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Swiss German; Alemannic; Alsatian.
        /// </summary>
        public static string GSW {
            get {
                return ResourceManager.GetString("GSW", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Gujarati.
        /// </summary>
        public static string GUJ {
            get {
                return ResourceManager.GetString("GUJ", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Gwichʼin.
        /// </summary>
        public static string GWI {
            get {
                return ResourceManager.GetString("GWI", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Haida.
        /// </summary>
        public static string HAI {
            get {
                return ResourceManager.GetString("HAI", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Haitian; Haitian Creole.
        /// </summary>
        public static string HAT {
            get {
                return ResourceManager.GetString("HAT", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Hausa.
        /// </summary>
        public static string HAU {
            get {
                return ResourceManager.GetString("HAU", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Hawaiian.
        /// </summary>
        public static string HAW {
            get {
                return ResourceManager.GetString("HAW", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Hebrew.
        /// </summary>
        public static string HEB {
            get {
                return ResourceManager.GetString("HEB", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Herero.
        /// </summary>
        public static string HER {
            get {
                return ResourceManager.GetString("HER", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Hiligaynon.
        /// </summary>
        public static string HIL {
            get {
                return ResourceManager.GetString("HIL", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Himachali languages; Western Pahari languages.
        /// </summary>
        public static string HIM {
            get {
                return ResourceManager.GetString("HIM", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Hindi.
        /// </summary>
        public static string HIN {
            get {
                return ResourceManager.GetString("HIN", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Hittite.
        /// </summary>
        public static string HIT {
            get {
                return ResourceManager.GetString("HIT", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Hmong; Mong.
        /// </summary>
        public static string HMN {
            get {
                return ResourceManager.GetString("HMN", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Hiri Motu.
        /// </summary>
        public static string HMO {
            get {
                return ResourceManager.GetString("HMO", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Croatian.
        /// </summary>
        public static string HRV {
            get {
                return ResourceManager.GetString("HRV", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Upper Sorbian.
        /// </summary>
        public static string HSB {
            get {
                return ResourceManager.GetString("HSB", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Hungarian.
        /// </summary>
        public static string HUN {
            get {
                return ResourceManager.GetString("HUN", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Hupa.
        /// </summary>
        public static string HUP {
            get {
                return ResourceManager.GetString("HUP", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Armenian.
        /// </summary>
        public static string HYE {
            get {
                return ResourceManager.GetString("HYE", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Iban.
        /// </summary>
        public static string IBA {
            get {
                return ResourceManager.GetString("IBA", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Igbo.
        /// </summary>
        public static string IBO {
            get {
                return ResourceManager.GetString("IBO", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Icelandic.
        /// </summary>
        public static string ICE {
            get {
                return ResourceManager.GetString("ICE", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Ido.
        /// </summary>
        public static string IDO {
            get {
                return ResourceManager.GetString("IDO", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Sichuan Yi; Nuosu.
        /// </summary>
        public static string III {
            get {
                return ResourceManager.GetString("III", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Ijo languages.
        /// </summary>
        public static string IJO {
            get {
                return ResourceManager.GetString("IJO", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Inuktitut.
        /// </summary>
        public static string IKU {
            get {
                return ResourceManager.GetString("IKU", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Interlingue; Occidental.
        /// </summary>
        public static string ILE {
            get {
                return ResourceManager.GetString("ILE", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Iloko.
        /// </summary>
        public static string ILO {
            get {
                return ResourceManager.GetString("ILO", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Interlingua (International Auxiliary Language Association).
        /// </summary>
        public static string INA {
            get {
                return ResourceManager.GetString("INA", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Indic languages.
        /// </summary>
        public static string INC {
            get {
                return ResourceManager.GetString("INC", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Indonesian.
        /// </summary>
        public static string IND {
            get {
                return ResourceManager.GetString("IND", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Indo-European languages.
        /// </summary>
        public static string INE {
            get {
                return ResourceManager.GetString("INE", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Ingush.
        /// </summary>
        public static string INH {
            get {
                return ResourceManager.GetString("INH", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Inupiaq.
        /// </summary>
        public static string IPK {
            get {
                return ResourceManager.GetString("IPK", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Iranian languages.
        /// </summary>
        public static string IRA {
            get {
                return ResourceManager.GetString("IRA", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Iroquoian languages.
        /// </summary>
        public static string IRO {
            get {
                return ResourceManager.GetString("IRO", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Icelandic.
        /// </summary>
        public static string ISL {
            get {
                return ResourceManager.GetString("ISL", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Italian.
        /// </summary>
        public static string ITA {
            get {
                return ResourceManager.GetString("ITA", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Javanese.
        /// </summary>
        public static string JAV {
            get {
                return ResourceManager.GetString("JAV", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Lojban.
        /// </summary>
        public static string JBO {
            get {
                return ResourceManager.GetString("JBO", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Japanese.
        /// </summary>
        public static string JPN {
            get {
                return ResourceManager.GetString("JPN", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Judeo-Persian.
        /// </summary>
        public static string JPR {
            get {
                return ResourceManager.GetString("JPR", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Judeo-Arabic.
        /// </summary>
        public static string JRB {
            get {
                return ResourceManager.GetString("JRB", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Kara-Kalpak.
        /// </summary>
        public static string KAA {
            get {
                return ResourceManager.GetString("KAA", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Kabyle.
        /// </summary>
        public static string KAB {
            get {
                return ResourceManager.GetString("KAB", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Kachin; Jingpho.
        /// </summary>
        public static string KAC {
            get {
                return ResourceManager.GetString("KAC", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Kalaallisut; Greenlandic.
        /// </summary>
        public static string KAL {
            get {
                return ResourceManager.GetString("KAL", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Kamba.
        /// </summary>
        public static string KAM {
            get {
                return ResourceManager.GetString("KAM", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Kannada.
        /// </summary>
        public static string KAN {
            get {
                return ResourceManager.GetString("KAN", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Karen languages.
        /// </summary>
        public static string KAR {
            get {
                return ResourceManager.GetString("KAR", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Kashmiri.
        /// </summary>
        public static string KAS {
            get {
                return ResourceManager.GetString("KAS", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Georgian.
        /// </summary>
        public static string KAT {
            get {
                return ResourceManager.GetString("KAT", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Kanuri.
        /// </summary>
        public static string KAU {
            get {
                return ResourceManager.GetString("KAU", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Kawi.
        /// </summary>
        public static string KAW {
            get {
                return ResourceManager.GetString("KAW", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Kazakh.
        /// </summary>
        public static string KAZ {
            get {
                return ResourceManager.GetString("KAZ", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Kabardian.
        /// </summary>
        public static string KBD {
            get {
                return ResourceManager.GetString("KBD", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Khasi.
        /// </summary>
        public static string KHA {
            get {
                return ResourceManager.GetString("KHA", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Khoisan languages.
        /// </summary>
        public static string KHI {
            get {
                return ResourceManager.GetString("KHI", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Central Khmer.
        /// </summary>
        public static string KHM {
            get {
                return ResourceManager.GetString("KHM", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Khotanese; Sakan.
        /// </summary>
        public static string KHO {
            get {
                return ResourceManager.GetString("KHO", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Kikuyu; Gikuyu.
        /// </summary>
        public static string KIK {
            get {
                return ResourceManager.GetString("KIK", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Kinyarwanda.
        /// </summary>
        public static string KIN {
            get {
                return ResourceManager.GetString("KIN", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Kirghiz; Kyrgyz.
        /// </summary>
        public static string KIR {
            get {
                return ResourceManager.GetString("KIR", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Kimbundu.
        /// </summary>
        public static string KMB {
            get {
                return ResourceManager.GetString("KMB", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Konkani.
        /// </summary>
        public static string KOK {
            get {
                return ResourceManager.GetString("KOK", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Komi.
        /// </summary>
        public static string KOM {
            get {
                return ResourceManager.GetString("KOM", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Kongo.
        /// </summary>
        public static string KON {
            get {
                return ResourceManager.GetString("KON", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Korean.
        /// </summary>
        public static string KOR {
            get {
                return ResourceManager.GetString("KOR", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Kosraean.
        /// </summary>
        public static string KOS {
            get {
                return ResourceManager.GetString("KOS", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Kpelle.
        /// </summary>
        public static string KPE {
            get {
                return ResourceManager.GetString("KPE", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Karachay-Balkar.
        /// </summary>
        public static string KRC {
            get {
                return ResourceManager.GetString("KRC", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Karelian.
        /// </summary>
        public static string KRL {
            get {
                return ResourceManager.GetString("KRL", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Kru languages.
        /// </summary>
        public static string KRO {
            get {
                return ResourceManager.GetString("KRO", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Kurukh.
        /// </summary>
        public static string KRU {
            get {
                return ResourceManager.GetString("KRU", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Kuanyama; Kwanyama.
        /// </summary>
        public static string KUA {
            get {
                return ResourceManager.GetString("KUA", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Kumyk.
        /// </summary>
        public static string KUM {
            get {
                return ResourceManager.GetString("KUM", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Kurdish.
        /// </summary>
        public static string KUR {
            get {
                return ResourceManager.GetString("KUR", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Kutenai.
        /// </summary>
        public static string KUT {
            get {
                return ResourceManager.GetString("KUT", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Ladino.
        /// </summary>
        public static string LAD {
            get {
                return ResourceManager.GetString("LAD", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Lahnda.
        /// </summary>
        public static string LAH {
            get {
                return ResourceManager.GetString("LAH", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Lamba.
        /// </summary>
        public static string LAM {
            get {
                return ResourceManager.GetString("LAM", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Lao.
        /// </summary>
        public static string LAO {
            get {
                return ResourceManager.GetString("LAO", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Latin.
        /// </summary>
        public static string LAT {
            get {
                return ResourceManager.GetString("LAT", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Latvian.
        /// </summary>
        public static string LAV {
            get {
                return ResourceManager.GetString("LAV", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Lezghian.
        /// </summary>
        public static string LEZ {
            get {
                return ResourceManager.GetString("LEZ", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Limburgan; Limburger; Limburgish.
        /// </summary>
        public static string LIM {
            get {
                return ResourceManager.GetString("LIM", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Lingala.
        /// </summary>
        public static string LIN {
            get {
                return ResourceManager.GetString("LIN", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Lithuanian.
        /// </summary>
        public static string LIT {
            get {
                return ResourceManager.GetString("LIT", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Mongo.
        /// </summary>
        public static string LOL {
            get {
                return ResourceManager.GetString("LOL", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Lozi.
        /// </summary>
        public static string LOZ {
            get {
                return ResourceManager.GetString("LOZ", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Luxembourgish; Letzeburgesch.
        /// </summary>
        public static string LTZ {
            get {
                return ResourceManager.GetString("LTZ", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Luba-Lulua.
        /// </summary>
        public static string LUA {
            get {
                return ResourceManager.GetString("LUA", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Luba-Katanga.
        /// </summary>
        public static string LUB {
            get {
                return ResourceManager.GetString("LUB", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Ganda.
        /// </summary>
        public static string LUG {
            get {
                return ResourceManager.GetString("LUG", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Luiseno.
        /// </summary>
        public static string LUI {
            get {
                return ResourceManager.GetString("LUI", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Lunda.
        /// </summary>
        public static string LUN {
            get {
                return ResourceManager.GetString("LUN", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Luo (Kenya and Tanzania).
        /// </summary>
        public static string LUO {
            get {
                return ResourceManager.GetString("LUO", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Lushai.
        /// </summary>
        public static string LUS {
            get {
                return ResourceManager.GetString("LUS", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Macedonian.
        /// </summary>
        public static string MAC {
            get {
                return ResourceManager.GetString("MAC", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Madurese.
        /// </summary>
        public static string MAD {
            get {
                return ResourceManager.GetString("MAD", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Magahi.
        /// </summary>
        public static string MAG {
            get {
                return ResourceManager.GetString("MAG", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Marshallese.
        /// </summary>
        public static string MAH {
            get {
                return ResourceManager.GetString("MAH", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Maithili.
        /// </summary>
        public static string MAI {
            get {
                return ResourceManager.GetString("MAI", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Makasar.
        /// </summary>
        public static string MAK {
            get {
                return ResourceManager.GetString("MAK", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Malayalam.
        /// </summary>
        public static string MAL {
            get {
                return ResourceManager.GetString("MAL", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Mandingo.
        /// </summary>
        public static string MAN {
            get {
                return ResourceManager.GetString("MAN", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Maori.
        /// </summary>
        public static string MAO {
            get {
                return ResourceManager.GetString("MAO", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Austronesian languages.
        /// </summary>
        public static string MAP {
            get {
                return ResourceManager.GetString("MAP", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Marathi.
        /// </summary>
        public static string MAR {
            get {
                return ResourceManager.GetString("MAR", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Masai.
        /// </summary>
        public static string MAS {
            get {
                return ResourceManager.GetString("MAS", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Malay.
        /// </summary>
        public static string MAY {
            get {
                return ResourceManager.GetString("MAY", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Moksha.
        /// </summary>
        public static string MDF {
            get {
                return ResourceManager.GetString("MDF", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Mandar.
        /// </summary>
        public static string MDR {
            get {
                return ResourceManager.GetString("MDR", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Mende.
        /// </summary>
        public static string MEN {
            get {
                return ResourceManager.GetString("MEN", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Irish, Middle (900-1200).
        /// </summary>
        public static string MGA {
            get {
                return ResourceManager.GetString("MGA", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Mi'kmaq; Micmac.
        /// </summary>
        public static string MIC {
            get {
                return ResourceManager.GetString("MIC", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Minangkabau.
        /// </summary>
        public static string MIN {
            get {
                return ResourceManager.GetString("MIN", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Uncoded languages.
        /// </summary>
        public static string MIS {
            get {
                return ResourceManager.GetString("MIS", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Macedonian.
        /// </summary>
        public static string MKD {
            get {
                return ResourceManager.GetString("MKD", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Mon-Khmer languages.
        /// </summary>
        public static string MKH {
            get {
                return ResourceManager.GetString("MKH", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Malagasy.
        /// </summary>
        public static string MLG {
            get {
                return ResourceManager.GetString("MLG", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Maltese.
        /// </summary>
        public static string MLT {
            get {
                return ResourceManager.GetString("MLT", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Manchu.
        /// </summary>
        public static string MNC {
            get {
                return ResourceManager.GetString("MNC", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Manipuri.
        /// </summary>
        public static string MNI {
            get {
                return ResourceManager.GetString("MNI", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Manobo languages.
        /// </summary>
        public static string MNO {
            get {
                return ResourceManager.GetString("MNO", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Mohawk.
        /// </summary>
        public static string MOH {
            get {
                return ResourceManager.GetString("MOH", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Mongolian.
        /// </summary>
        public static string MON {
            get {
                return ResourceManager.GetString("MON", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Mossi.
        /// </summary>
        public static string MOS {
            get {
                return ResourceManager.GetString("MOS", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Maori.
        /// </summary>
        public static string MRI {
            get {
                return ResourceManager.GetString("MRI", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Malay.
        /// </summary>
        public static string MSA {
            get {
                return ResourceManager.GetString("MSA", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Multiple languages.
        /// </summary>
        public static string MUL {
            get {
                return ResourceManager.GetString("MUL", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Munda languages.
        /// </summary>
        public static string MUN {
            get {
                return ResourceManager.GetString("MUN", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Creek.
        /// </summary>
        public static string MUS {
            get {
                return ResourceManager.GetString("MUS", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Mirandese.
        /// </summary>
        public static string MWL {
            get {
                return ResourceManager.GetString("MWL", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Marwari.
        /// </summary>
        public static string MWR {
            get {
                return ResourceManager.GetString("MWR", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Burmese.
        /// </summary>
        public static string MYA {
            get {
                return ResourceManager.GetString("MYA", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Mayan languages.
        /// </summary>
        public static string MYN {
            get {
                return ResourceManager.GetString("MYN", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Erzya.
        /// </summary>
        public static string MYV {
            get {
                return ResourceManager.GetString("MYV", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Nahuatl languages.
        /// </summary>
        public static string NAH {
            get {
                return ResourceManager.GetString("NAH", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на North American Indian languages.
        /// </summary>
        public static string NAI {
            get {
                return ResourceManager.GetString("NAI", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Neapolitan.
        /// </summary>
        public static string NAP {
            get {
                return ResourceManager.GetString("NAP", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Nauru.
        /// </summary>
        public static string NAU {
            get {
                return ResourceManager.GetString("NAU", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Navajo, Navaho.
        /// </summary>
        public static string NAV {
            get {
                return ResourceManager.GetString("NAV", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Ndebele, South; South Ndebele.
        /// </summary>
        public static string NBL {
            get {
                return ResourceManager.GetString("NBL", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Ndebele, North; North Ndebele.
        /// </summary>
        public static string NDE {
            get {
                return ResourceManager.GetString("NDE", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Ndonga.
        /// </summary>
        public static string NDO {
            get {
                return ResourceManager.GetString("NDO", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Low German; Low Saxon; German, Low; Saxon, Low.
        /// </summary>
        public static string NDS {
            get {
                return ResourceManager.GetString("NDS", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Nepali.
        /// </summary>
        public static string NEP {
            get {
                return ResourceManager.GetString("NEP", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Nepal Bhasa; Newari.
        /// </summary>
        public static string NEW {
            get {
                return ResourceManager.GetString("NEW", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Nias.
        /// </summary>
        public static string NIA {
            get {
                return ResourceManager.GetString("NIA", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Niger-Kordofanian languages.
        /// </summary>
        public static string NIC {
            get {
                return ResourceManager.GetString("NIC", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Niuean.
        /// </summary>
        public static string NIU {
            get {
                return ResourceManager.GetString("NIU", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Dutch; Flemish.
        /// </summary>
        public static string NLD {
            get {
                return ResourceManager.GetString("NLD", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Norwegian Nynorsk; Nynorsk, Norwegian.
        /// </summary>
        public static string NNO {
            get {
                return ResourceManager.GetString("NNO", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Norwegian Bokmål; Bokmål, Norwegian; Norwegian.
        /// </summary>
        public static string NOB {
            get {
                return ResourceManager.GetString("NOB", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Nogai.
        /// </summary>
        public static string NOG {
            get {
                return ResourceManager.GetString("NOG", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Norse, Old.
        /// </summary>
        public static string NON {
            get {
                return ResourceManager.GetString("NON", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Norwegian.
        /// </summary>
        public static string NOR {
            get {
                return ResourceManager.GetString("NOR", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на N'Ko.
        /// </summary>
        public static string NQO {
            get {
                return ResourceManager.GetString("NQO", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Pedi; Sepedi; Northern Sotho.
        /// </summary>
        public static string NSO {
            get {
                return ResourceManager.GetString("NSO", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Nubian languages.
        /// </summary>
        public static string NUB {
            get {
                return ResourceManager.GetString("NUB", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Classical Newari; Old Newari; Classical Nepal Bhasa.
        /// </summary>
        public static string NWC {
            get {
                return ResourceManager.GetString("NWC", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Chichewa; Chewa; Nyanja.
        /// </summary>
        public static string NYA {
            get {
                return ResourceManager.GetString("NYA", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Nyamwezi.
        /// </summary>
        public static string NYM {
            get {
                return ResourceManager.GetString("NYM", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Nyankole.
        /// </summary>
        public static string NYN {
            get {
                return ResourceManager.GetString("NYN", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Nyoro.
        /// </summary>
        public static string NYO {
            get {
                return ResourceManager.GetString("NYO", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Nzima.
        /// </summary>
        public static string NZI {
            get {
                return ResourceManager.GetString("NZI", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Occitan (post 1500); Provençal.
        /// </summary>
        public static string OCI {
            get {
                return ResourceManager.GetString("OCI", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Ojibwa.
        /// </summary>
        public static string OJI {
            get {
                return ResourceManager.GetString("OJI", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Oriya.
        /// </summary>
        public static string ORI {
            get {
                return ResourceManager.GetString("ORI", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Oromo.
        /// </summary>
        public static string ORM {
            get {
                return ResourceManager.GetString("ORM", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Osage.
        /// </summary>
        public static string OSA {
            get {
                return ResourceManager.GetString("OSA", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Ossetian; Ossetic.
        /// </summary>
        public static string OSS {
            get {
                return ResourceManager.GetString("OSS", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Turkish, Ottoman (1500-1928).
        /// </summary>
        public static string OTA {
            get {
                return ResourceManager.GetString("OTA", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Otomian languages.
        /// </summary>
        public static string OTO {
            get {
                return ResourceManager.GetString("OTO", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Papuan languages.
        /// </summary>
        public static string PAA {
            get {
                return ResourceManager.GetString("PAA", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Pangasinan.
        /// </summary>
        public static string PAG {
            get {
                return ResourceManager.GetString("PAG", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Pahlavi.
        /// </summary>
        public static string PAL {
            get {
                return ResourceManager.GetString("PAL", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Pampanga; Kapampangan.
        /// </summary>
        public static string PAM {
            get {
                return ResourceManager.GetString("PAM", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Panjabi; Punjabi.
        /// </summary>
        public static string PAN {
            get {
                return ResourceManager.GetString("PAN", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Papiamento.
        /// </summary>
        public static string PAP {
            get {
                return ResourceManager.GetString("PAP", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Palauan.
        /// </summary>
        public static string PAU {
            get {
                return ResourceManager.GetString("PAU", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Old Persian (ca.600-400 B.C.).
        /// </summary>
        public static string PEO {
            get {
                return ResourceManager.GetString("PEO", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Persian.
        /// </summary>
        public static string PER {
            get {
                return ResourceManager.GetString("PER", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Philippine languages.
        /// </summary>
        public static string PHI {
            get {
                return ResourceManager.GetString("PHI", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Phoenician.
        /// </summary>
        public static string PHN {
            get {
                return ResourceManager.GetString("PHN", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Pali.
        /// </summary>
        public static string PLI {
            get {
                return ResourceManager.GetString("PLI", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Polish.
        /// </summary>
        public static string POL {
            get {
                return ResourceManager.GetString("POL", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Pohnpeian.
        /// </summary>
        public static string PON {
            get {
                return ResourceManager.GetString("PON", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Portuguese.
        /// </summary>
        public static string POR {
            get {
                return ResourceManager.GetString("POR", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Prakrit languages.
        /// </summary>
        public static string PRA {
            get {
                return ResourceManager.GetString("PRA", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Provençal, Old (to 1500).
        /// </summary>
        public static string PRO {
            get {
                return ResourceManager.GetString("PRO", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Pushto; Pashto.
        /// </summary>
        public static string PUS {
            get {
                return ResourceManager.GetString("PUS", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Quechua.
        /// </summary>
        public static string QUE {
            get {
                return ResourceManager.GetString("QUE", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Rajasthani.
        /// </summary>
        public static string RAJ {
            get {
                return ResourceManager.GetString("RAJ", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Rapanui.
        /// </summary>
        public static string RAP {
            get {
                return ResourceManager.GetString("RAP", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Rarotongan; Cook Islands Maori.
        /// </summary>
        public static string RAR {
            get {
                return ResourceManager.GetString("RAR", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Romance languages.
        /// </summary>
        public static string ROA {
            get {
                return ResourceManager.GetString("ROA", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Romansh.
        /// </summary>
        public static string ROH {
            get {
                return ResourceManager.GetString("ROH", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Romany.
        /// </summary>
        public static string ROM {
            get {
                return ResourceManager.GetString("ROM", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Romanian; Moldavian; Moldovan.
        /// </summary>
        public static string RON {
            get {
                return ResourceManager.GetString("RON", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Romanian; Moldavian; Moldovan.
        /// </summary>
        public static string RUM {
            get {
                return ResourceManager.GetString("RUM", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Rundi.
        /// </summary>
        public static string RUN {
            get {
                return ResourceManager.GetString("RUN", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Aromanian; Arumanian; Macedo-Romanian.
        /// </summary>
        public static string RUP {
            get {
                return ResourceManager.GetString("RUP", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Russian.
        /// </summary>
        public static string RUS {
            get {
                return ResourceManager.GetString("RUS", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Sandawe.
        /// </summary>
        public static string SAD {
            get {
                return ResourceManager.GetString("SAD", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Sango.
        /// </summary>
        public static string SAG {
            get {
                return ResourceManager.GetString("SAG", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Yakut.
        /// </summary>
        public static string SAH {
            get {
                return ResourceManager.GetString("SAH", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на South American Indian languages.
        /// </summary>
        public static string SAI {
            get {
                return ResourceManager.GetString("SAI", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Salishan languages.
        /// </summary>
        public static string SAL {
            get {
                return ResourceManager.GetString("SAL", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Samaritan Aramaic.
        /// </summary>
        public static string SAM {
            get {
                return ResourceManager.GetString("SAM", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Sanskrit.
        /// </summary>
        public static string SAN {
            get {
                return ResourceManager.GetString("SAN", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Sasak.
        /// </summary>
        public static string SAS {
            get {
                return ResourceManager.GetString("SAS", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Santali.
        /// </summary>
        public static string SAT {
            get {
                return ResourceManager.GetString("SAT", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Sicilian.
        /// </summary>
        public static string SCN {
            get {
                return ResourceManager.GetString("SCN", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Scots.
        /// </summary>
        public static string SCO {
            get {
                return ResourceManager.GetString("SCO", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Selkup.
        /// </summary>
        public static string SEL {
            get {
                return ResourceManager.GetString("SEL", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Semitic languages.
        /// </summary>
        public static string SEM {
            get {
                return ResourceManager.GetString("SEM", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Irish, Old (to 900).
        /// </summary>
        public static string SGA {
            get {
                return ResourceManager.GetString("SGA", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Sign Languages.
        /// </summary>
        public static string SGN {
            get {
                return ResourceManager.GetString("SGN", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Shan.
        /// </summary>
        public static string SHN {
            get {
                return ResourceManager.GetString("SHN", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Sidamo.
        /// </summary>
        public static string SID {
            get {
                return ResourceManager.GetString("SID", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Sinhala; Sinhalese.
        /// </summary>
        public static string SIN {
            get {
                return ResourceManager.GetString("SIN", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Siouan languages.
        /// </summary>
        public static string SIO {
            get {
                return ResourceManager.GetString("SIO", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Sino-Tibetan languages.
        /// </summary>
        public static string SIT {
            get {
                return ResourceManager.GetString("SIT", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Slavic languages.
        /// </summary>
        public static string SLA {
            get {
                return ResourceManager.GetString("SLA", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Slovak.
        /// </summary>
        public static string SLK {
            get {
                return ResourceManager.GetString("SLK", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Slovak.
        /// </summary>
        public static string SLO {
            get {
                return ResourceManager.GetString("SLO", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Slovenian.
        /// </summary>
        public static string SLV {
            get {
                return ResourceManager.GetString("SLV", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Southern Sami.
        /// </summary>
        public static string SMA {
            get {
                return ResourceManager.GetString("SMA", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Northern Sami.
        /// </summary>
        public static string SME {
            get {
                return ResourceManager.GetString("SME", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Sami languages.
        /// </summary>
        public static string SMI {
            get {
                return ResourceManager.GetString("SMI", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Lule Sami.
        /// </summary>
        public static string SMJ {
            get {
                return ResourceManager.GetString("SMJ", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Inari Sami.
        /// </summary>
        public static string SMN {
            get {
                return ResourceManager.GetString("SMN", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Samoan.
        /// </summary>
        public static string SMO {
            get {
                return ResourceManager.GetString("SMO", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Skolt Sami.
        /// </summary>
        public static string SMS {
            get {
                return ResourceManager.GetString("SMS", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Shona.
        /// </summary>
        public static string SNA {
            get {
                return ResourceManager.GetString("SNA", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Sindhi.
        /// </summary>
        public static string SND {
            get {
                return ResourceManager.GetString("SND", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Soninke.
        /// </summary>
        public static string SNK {
            get {
                return ResourceManager.GetString("SNK", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Sogdian.
        /// </summary>
        public static string SOG {
            get {
                return ResourceManager.GetString("SOG", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Somali.
        /// </summary>
        public static string SOM {
            get {
                return ResourceManager.GetString("SOM", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Songhai languages.
        /// </summary>
        public static string SON {
            get {
                return ResourceManager.GetString("SON", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Sotho, Southern.
        /// </summary>
        public static string SOT {
            get {
                return ResourceManager.GetString("SOT", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Spanish; Castilian.
        /// </summary>
        public static string SPA {
            get {
                return ResourceManager.GetString("SPA", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Albanian.
        /// </summary>
        public static string SQI {
            get {
                return ResourceManager.GetString("SQI", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Sardinian.
        /// </summary>
        public static string SRD {
            get {
                return ResourceManager.GetString("SRD", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Sranan Tongo.
        /// </summary>
        public static string SRN {
            get {
                return ResourceManager.GetString("SRN", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Serbian.
        /// </summary>
        public static string SRP {
            get {
                return ResourceManager.GetString("SRP", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Serer.
        /// </summary>
        public static string SRR {
            get {
                return ResourceManager.GetString("SRR", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Nilo-Saharan languages.
        /// </summary>
        public static string SSA {
            get {
                return ResourceManager.GetString("SSA", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Swati.
        /// </summary>
        public static string SSW {
            get {
                return ResourceManager.GetString("SSW", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Sukuma.
        /// </summary>
        public static string SUK {
            get {
                return ResourceManager.GetString("SUK", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Sundanese.
        /// </summary>
        public static string SUN {
            get {
                return ResourceManager.GetString("SUN", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Susu.
        /// </summary>
        public static string SUS {
            get {
                return ResourceManager.GetString("SUS", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Sumerian.
        /// </summary>
        public static string SUX {
            get {
                return ResourceManager.GetString("SUX", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Swahili.
        /// </summary>
        public static string SWA {
            get {
                return ResourceManager.GetString("SWA", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Swedish.
        /// </summary>
        public static string SWE {
            get {
                return ResourceManager.GetString("SWE", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Classical Syriac.
        /// </summary>
        public static string SYC {
            get {
                return ResourceManager.GetString("SYC", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Syriac.
        /// </summary>
        public static string SYR {
            get {
                return ResourceManager.GetString("SYR", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Tahitian.
        /// </summary>
        public static string TAH {
            get {
                return ResourceManager.GetString("TAH", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Tai languages.
        /// </summary>
        public static string TAI {
            get {
                return ResourceManager.GetString("TAI", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Tamil.
        /// </summary>
        public static string TAM {
            get {
                return ResourceManager.GetString("TAM", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Tatar.
        /// </summary>
        public static string TAT {
            get {
                return ResourceManager.GetString("TAT", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Telugu.
        /// </summary>
        public static string TEL {
            get {
                return ResourceManager.GetString("TEL", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Timne.
        /// </summary>
        public static string TEM {
            get {
                return ResourceManager.GetString("TEM", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Tereno.
        /// </summary>
        public static string TER {
            get {
                return ResourceManager.GetString("TER", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Tetum.
        /// </summary>
        public static string TET {
            get {
                return ResourceManager.GetString("TET", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Tajik.
        /// </summary>
        public static string TGK {
            get {
                return ResourceManager.GetString("TGK", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Tagalog.
        /// </summary>
        public static string TGL {
            get {
                return ResourceManager.GetString("TGL", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Thai.
        /// </summary>
        public static string THA {
            get {
                return ResourceManager.GetString("THA", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Tibetan.
        /// </summary>
        public static string TIB {
            get {
                return ResourceManager.GetString("TIB", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Tigre.
        /// </summary>
        public static string TIG {
            get {
                return ResourceManager.GetString("TIG", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Tigrinya.
        /// </summary>
        public static string TIR {
            get {
                return ResourceManager.GetString("TIR", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Tiv.
        /// </summary>
        public static string TIV {
            get {
                return ResourceManager.GetString("TIV", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Tokelau.
        /// </summary>
        public static string TKL {
            get {
                return ResourceManager.GetString("TKL", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Klingon; tlhIngan-Hol.
        /// </summary>
        public static string TLH {
            get {
                return ResourceManager.GetString("TLH", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Tlingit.
        /// </summary>
        public static string TLI {
            get {
                return ResourceManager.GetString("TLI", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Tamashek.
        /// </summary>
        public static string TMH {
            get {
                return ResourceManager.GetString("TMH", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Tonga (Nyasa).
        /// </summary>
        public static string TOG {
            get {
                return ResourceManager.GetString("TOG", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Tongan.
        /// </summary>
        public static string TON {
            get {
                return ResourceManager.GetString("TON", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Tok Pisin.
        /// </summary>
        public static string TPI {
            get {
                return ResourceManager.GetString("TPI", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Tsimshian.
        /// </summary>
        public static string TSI {
            get {
                return ResourceManager.GetString("TSI", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Tswana.
        /// </summary>
        public static string TSN {
            get {
                return ResourceManager.GetString("TSN", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Tsonga.
        /// </summary>
        public static string TSO {
            get {
                return ResourceManager.GetString("TSO", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Turkmen.
        /// </summary>
        public static string TUK {
            get {
                return ResourceManager.GetString("TUK", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Tumbuka.
        /// </summary>
        public static string TUM {
            get {
                return ResourceManager.GetString("TUM", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Tupi languages.
        /// </summary>
        public static string TUP {
            get {
                return ResourceManager.GetString("TUP", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Turkish.
        /// </summary>
        public static string TUR {
            get {
                return ResourceManager.GetString("TUR", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Altaic languages.
        /// </summary>
        public static string TUT {
            get {
                return ResourceManager.GetString("TUT", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Tuvalu.
        /// </summary>
        public static string TVL {
            get {
                return ResourceManager.GetString("TVL", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Twi.
        /// </summary>
        public static string TWI {
            get {
                return ResourceManager.GetString("TWI", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Tuvinian.
        /// </summary>
        public static string TYV {
            get {
                return ResourceManager.GetString("TYV", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Udmurt.
        /// </summary>
        public static string UDM {
            get {
                return ResourceManager.GetString("UDM", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Ugaritic.
        /// </summary>
        public static string UGA {
            get {
                return ResourceManager.GetString("UGA", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Uighur; Uyghur.
        /// </summary>
        public static string UIG {
            get {
                return ResourceManager.GetString("UIG", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Ukrainian.
        /// </summary>
        public static string UKR {
            get {
                return ResourceManager.GetString("UKR", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Umbundu.
        /// </summary>
        public static string UMB {
            get {
                return ResourceManager.GetString("UMB", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Undetermined.
        /// </summary>
        public static string UND {
            get {
                return ResourceManager.GetString("UND", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Urdu.
        /// </summary>
        public static string URD {
            get {
                return ResourceManager.GetString("URD", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Uzbek.
        /// </summary>
        public static string UZB {
            get {
                return ResourceManager.GetString("UZB", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Vai.
        /// </summary>
        public static string VAI {
            get {
                return ResourceManager.GetString("VAI", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Venda.
        /// </summary>
        public static string VEN {
            get {
                return ResourceManager.GetString("VEN", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Vietnamese.
        /// </summary>
        public static string VIE {
            get {
                return ResourceManager.GetString("VIE", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Volapük.
        /// </summary>
        public static string VOL {
            get {
                return ResourceManager.GetString("VOL", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Votic.
        /// </summary>
        public static string VOT {
            get {
                return ResourceManager.GetString("VOT", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Wakashan languages.
        /// </summary>
        public static string WAK {
            get {
                return ResourceManager.GetString("WAK", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Walamo.
        /// </summary>
        public static string WAL {
            get {
                return ResourceManager.GetString("WAL", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Waray.
        /// </summary>
        public static string WAR {
            get {
                return ResourceManager.GetString("WAR", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Washo.
        /// </summary>
        public static string WAS {
            get {
                return ResourceManager.GetString("WAS", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Welsh.
        /// </summary>
        public static string WEL {
            get {
                return ResourceManager.GetString("WEL", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Sorbian languages.
        /// </summary>
        public static string WEN {
            get {
                return ResourceManager.GetString("WEN", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Walloon.
        /// </summary>
        public static string WLN {
            get {
                return ResourceManager.GetString("WLN", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Wolof.
        /// </summary>
        public static string WOL {
            get {
                return ResourceManager.GetString("WOL", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Kalmyk; Oirat.
        /// </summary>
        public static string XAL {
            get {
                return ResourceManager.GetString("XAL", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Xhosa.
        /// </summary>
        public static string XHO {
            get {
                return ResourceManager.GetString("XHO", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Yao.
        /// </summary>
        public static string YAO {
            get {
                return ResourceManager.GetString("YAO", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Yapese.
        /// </summary>
        public static string YAP {
            get {
                return ResourceManager.GetString("YAP", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Yiddish.
        /// </summary>
        public static string YID {
            get {
                return ResourceManager.GetString("YID", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Yoruba.
        /// </summary>
        public static string YOR {
            get {
                return ResourceManager.GetString("YOR", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Yupik languages.
        /// </summary>
        public static string YPK {
            get {
                return ResourceManager.GetString("YPK", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Zapotec.
        /// </summary>
        public static string ZAP {
            get {
                return ResourceManager.GetString("ZAP", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Blissymbols; Blissymbolics; Bliss.
        /// </summary>
        public static string ZBL {
            get {
                return ResourceManager.GetString("ZBL", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Zenaga.
        /// </summary>
        public static string ZEN {
            get {
                return ResourceManager.GetString("ZEN", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Zhuang; Chuang.
        /// </summary>
        public static string ZHA {
            get {
                return ResourceManager.GetString("ZHA", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Chinese.
        /// </summary>
        public static string ZHO {
            get {
                return ResourceManager.GetString("ZHO", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Zande languages.
        /// </summary>
        public static string ZND {
            get {
                return ResourceManager.GetString("ZND", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Zulu.
        /// </summary>
        public static string ZUL {
            get {
                return ResourceManager.GetString("ZUL", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Zuni.
        /// </summary>
        public static string ZUN {
            get {
                return ResourceManager.GetString("ZUN", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на No linguistic content; Not applicable.
        /// </summary>
        public static string ZXX {
            get {
                return ResourceManager.GetString("ZXX", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Zaza; Dimili; Dimli; Kirdki; Kirmanjki; Zazaki.
        /// </summary>
        public static string ZZA {
            get {
                return ResourceManager.GetString("ZZA", resourceCulture);
            }
        }
    }
}
