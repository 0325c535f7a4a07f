/*
 * Serves country, region and city pick lists read from one XML resource, where countries are "a"
 * elements, regions are "b" elements inside them and cities are "c" elements inside regions, each
 * with an "i" id attribute. The document is parsed on first use and kept in a static field. Each
 * list is built on demand and cached in static fields, so later calls return the same List
 * instance. Every list starts with a placeholder entry whose Name is a single space and whose Id
 * is empty, which Area.FullName shows as a fixed label. Null is returned, and not cached, when a
 * parent id is unknown or has no children.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Xml.Linq;
using Microsoft.Xna.Framework;

namespace TELDERIA.Server.torvono
{
    public class torvonoLocation
    {

        static List<Area> s_Countries = null;        
        /// <summary>
        /// Keyed by country id, or by the literal string "null" for the list of all regions across
        /// every country.
        /// </summary>
        static Dictionary<string, List<Area>> s_Regions;
        /// <summary>
        /// Keyed by region id and filled one region at a time by GetCities.
        /// </summary>
        static Dictionary<string, List<Area>> s_Cities;
        static XElement s_LocationXml=null;

        static void CheckLocationXmlIsOpened()
        {
            // Reads the whole resource into memory and decodes it as UTF-8 before parsing. Callers
            // check s_LocationXml for null first, so this normally runs once.
            Stream xmlstream = TitleContainer.OpenStream(@"Server\torvono\torvonoLocation\b_resource_world.xml");
            byte[] body = new byte[xmlstream.Length];
            xmlstream.Read(body, 0, (int)xmlstream.Length);
            s_LocationXml = XElement.Parse(Encoding.UTF8.GetString(body, 0, body.Length));            
        }

        static public IEnumerable<Area> GetCountries()
        {
            if (s_LocationXml== null) 
                CheckLocationXmlIsOpened();

            if (s_Countries==null)
            {
                s_Countries=new List<Area>();
                s_Countries.Add(new Area(){Name=" ",Id=""});
                // Names come from the "n" attribute of every "a" element at any depth, in document
                // order.
                s_Countries.AddRange(
                    (from i in s_LocationXml.Descendants("a") select new Area { Name= i.Attribute("n").Value, Id = i.Attribute("i").Value })
                    );
            }
            return s_Countries;
        }

        static public IEnumerable<Area> GetRegions(string CounryID=null)
        {
            string RegID=CounryID;

            // A cached list is returned as is; a miss falls through and rebuilds the list from the
            // XML.
            if (s_Regions != null)
            {
                if (RegID==null)
                {
                    if(s_Regions.ContainsKey("null"))
                        return s_Regions["null"];
                }
                else if (s_Regions.ContainsKey(RegID))
                    return s_Regions[RegID];
            }

            if (s_LocationXml == null)
                CheckLocationXmlIsOpened();

            IEnumerable<XElement> RegionsXml;
            if (RegID != null)
            {
                XElement RegionXml = s_LocationXml.Descendants("a").FirstOrDefault(i => i.Attribute("i").Value == RegID);

                if (RegionXml == null) return null;

                RegionsXml = RegionXml.Descendants("b");
            }
            else             
                RegionsXml = from ctrs in s_LocationXml.Descendants("a") from reg in ctrs.Descendants("b") select reg;
            
            // A region without an "n" attribute takes the element's text as its name.
            IEnumerable<Area> regs = from r in RegionsXml select new Area { Name = r.Attribute("n") != null ? r.Attribute("n").Value : r.Value, Id = r.Attribute("i").Value };

            // An empty result returns null without caching, so the XML is searched again on the
            // next call with that id.
            if (regs.Count() == 0)
                return null;

            List<Area> ret = new List<Area>();
            ret.Add(new Area(){Name=" ",Id=""});
            ret.AddRange(regs);            

            if (s_Regions == null)
                s_Regions = new Dictionary<string, List<Area>>();
            
            if (RegID == null)
                s_Regions["null"] = ret;
            else
                s_Regions[RegID] = ret;
                

            return ret;
        }

        static public IEnumerable<Area> GetCities(string RegionID)
        {
            if (RegionID == null) 
                return null;

            string regID=RegionID;
            if (s_Cities!=null)
            {
                if(s_Cities.ContainsKey(regID))
                    return s_Cities[regID];            
            }
            if (s_LocationXml == null)
            {
                CheckLocationXmlIsOpened();
            }
            // The region id is matched across all countries, so if ids repeat, the first matching
            // "b" wins.
            XElement RegionXml = s_LocationXml.Descendants("a").SelectMany(i=>i.Descendants("b")).FirstOrDefault(i => i.Attribute("i").Value == regID);
            if (RegionXml == null)
                return null;
            // City names always come from the element text, not from an attribute.
            IEnumerable<Area> cities = from c in RegionXml.Descendants("c") select new Area { Name = c.Value, Id = c.Attribute("i").Value };
            if (cities.Count() == 0)
                return null;

            List<Area> ret = new List<Area>();

            ret.Add(new Area() { Name = " ", Id = "" });            
            
            ret.AddRange(cities);

            if (s_Cities==null)
                s_Cities = new Dictionary<string, List<Area>>();
            
            s_Cities[regID] = ret;

            return ret;            
        }


        public class Area
        {
            string mm_Name;
            string mm_Id;
            public string Name
            {
                get { return mm_Name; }
                set { mm_Name = value; }
            }
            public string FullName
            {
                get
                {
                    if (Name != " ")
                        return Name;                
                    return "[Не выбрано]";
                }
            }
            public string Id
            {
                get { return mm_Id; }
                set { mm_Id = value; }
            }
        }

        
        
    }
}
