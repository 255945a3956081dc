/*
 * Registers a trough as a buildable piece and shows what is inside it. On load, the plugin reads
 * an asset bundle embedded in its own assembly, takes the trough prefab from it and attaches
 * TopAnimal. A Harmony prefix on ZNetScene.Awake then adds the prefab to the scene's prefabs and
 * to the hammer's build table, with a workbench requirement and a cost of 2 BronzeNails and 4
 * Wood. At runtime, each TopAnimal reads its container inventory every physics tick and activates,
 * under each child named "slot", the model whose name matches an item's drop prefab.
 */
using BepInEx;
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using HarmonyLib;
using System.Reflection;

namespace SeltaVel
{
    /// <summary>
    /// Loads the trough asset and applies every Harmony patch in this assembly at startup, ordering
    /// them ahead of the Harmony ID named in the attribute.
    /// </summary>
    [BepInPlugin(PluginGUID, PluginName, PluginVersion)]
    [HarmonyBefore("aedenthorn.AutoFeed")]
    public class Launch : BaseUnityPlugin
    {
       
        public const string PluginGUID = "brivovel.beldevio.AFeed_SeltaVel";
        public const string PluginName = "AFeed_SeltaVel";
        public const string PluginVersion = "1.0.0";
        /// <summary>
        /// The Harmony ID is the plugin GUID, so UnpatchSelf in OnDestroy removes only the patches
        /// made under this ID.
        /// </summary>
        private readonly Harmony harmony = new Harmony(PluginGUID);
        private static AssetBundle assetBundle;

        public static GameObject animalTrough;

        public static float containerRange = 15;
        public static float moveProximity = 2;
        public static bool requireMove = true;
        private static float lastFeed;
        private static int feedCount ;
        
        

        void Awake()
        {
            init();
                     
        }


        private void init()
        {
            LoadAllAssetBundles();
            // Runs after the bundle is loaded, so animalTrough is already set when the ZNetScene
            // prefix runs.
            harmony.PatchAll();
          
        }



        private void OnDestroy()
        {
            harmony.UnpatchSelf();
        }




        public static void LoadAllAssetBundles()
        {
            
            assetBundle = GetAssetBundleFromResources("topanimal");
                      
             // LoadPrefabs needs a loaded bundle and a prefab at the given asset path; if either
             // is missing, a null reference is thrown here.
             LoadPrefabs(assetBundle);
        }

        private static void LoadPrefabs(AssetBundle assetBundle)
        {

            animalTrough = assetBundle.LoadAsset<GameObject>("Assets/CustomItems/COMMISIONS/koryto/Trough.prefab");
            animalTrough.AddComponent<TopAnimal>();
        }

        /// <summary>
        /// Finds the one embedded resource whose name ends with the filename and loads it as an
        /// AssetBundle; Single throws when no name matches or when more than one does.
        /// </summary>
        public static AssetBundle GetAssetBundleFromResources(string filename)
        {

            var execAssembly = Assembly.GetExecutingAssembly();

            var resourceName = execAssembly.GetManifestResourceNames()
                .Single(str => str.EndsWith(filename));
            
            // The using block disposes the stream once LoadFromStream has returned.
            using (var stream = execAssembly.GetManifestResourceStream(resourceName))
            {
                return AssetBundle.LoadFromStream(stream);
            }

        }


        [HarmonyBefore("aedenthorn.AutoFeed")]
        [HarmonyPatch(typeof(ZNetScene), "Awake")]
        public static class ZNetScene_Awake_Patch
        {


            /// <summary>
            /// Runs before the game's own ZNetScene.Awake, so the trough is among the scene's
            /// prefabs and hammer pieces before the scene registers them.
            /// </summary>
            public static void Prefix(ZNetScene __instance)
            {
                if (__instance == null)
                {

                    return;
                }



                
                // The name is set before the piece-table lookup below, which matches on this name.
                animalTrough.name = "piece_chest_trough";
                // Each Find here returns null for a missing prefab, and the GetComponent call
                // after it then throws.
                GameObject hammer = __instance.m_prefabs.Find(x => x.name == "Hammer");
                ItemDrop hammerScript = hammer.GetComponent<ItemDrop>();
                PieceTable pieceTable = hammerScript.m_itemData.m_shared.m_buildPieces; //get the hammer pieces table
             
                Piece pc = animalTrough.GetComponent<Piece>(); //get piece component to set the piece values
                if (pieceTable == null) Debug.Log("Cant load piece table");
                // Placing the trough needs a workbench in range, taken from the piece named
                // piece_workbench in the hammer table.
                pc.m_craftingStation = pieceTable.m_pieces.Find(x => x.name == "piece_workbench").GetComponent<CraftingStation>();
                List<Piece.Requirement> requirements = new List<Piece.Requirement>(); //list for future requarements

                Piece.Requirement req1 = new Piece.Requirement(); //first resource and amount for craft
                req1.m_amount = 2; //cost 2 bronze nail
                req1.m_recover = true;
                req1.m_resItem = __instance.m_prefabs.Find(x => x.name == "BronzeNails").GetComponent<ItemDrop>();
                Piece.Requirement req2 = new Piece.Requirement(); //the same as the first - 2 times to set the whole cost in 2bronze nail and 4 wood
                req2.m_amount = 4;
                req2.m_recover = true;
                req2.m_resItem = __instance.m_prefabs.Find(x => x.name == "Wood").GetComponent<ItemDrop>();
                requirements.Add(req1);


                requirements.Add(req2);
                pc.m_resources = requirements.ToArray();
                                                         

                // The trough goes into the hammer table only when no piece there has its name yet,
                // so a repeated Awake does not list it twice.
                GameObject existingPiece = pieceTable.m_pieces.Find(x=> x.name == animalTrough.name);

                __instance.m_prefabs.Add(animalTrough);
                if (existingPiece == null)
                {
                    pieceTable.m_pieces.Add(animalTrough);
                    return;

                }
                
                

                  
            }
        }
    }
   

    [System.Serializable]
    public class TopAnimal : MonoBehaviour
    {
        
        
        
        /// <summary>
        /// Fields are filled in Start from components on the same GameObject.
        /// </summary>
        public Container container;
        public Piece piece;
        public ZNetView znet;
        public Inventory inventory;
       


        public int prevAmount = 0;
        public List<GameObject> shelfSlots = new List<GameObject>();
        /// <summary>
        /// Holds the model currently shown at each slot index, at most three.
        /// </summary>
        public GameObject[] activePotions = new GameObject[3];

        void Start()
        {
            piece = gameObject.GetComponent<Piece>();
            znet = GetComponent<ZNetView>();
            container = GetComponent<Container>();
            if (container == null)
            {
                Debug.Log("container  NOT found");
            }
            else
            {
                // Only direct children named "slot" are collected, in transform order; their order
                // sets which item each slot shows.
                foreach (Transform c in gameObject.transform)
                {
                    if (c.name == "slot")
                    {
                        shelfSlots.Add(c.gameObject);
                    }
                }

                // The inventory may still be null here; FixedUpdate retries the lookup.
                inventory = container.m_inventory;
            }
        }

       

       

        /// <summary>
        /// Rebuilds the display on every physics tick; nothing runs until the container exists and
        /// the network view is valid.
        /// </summary>
        void FixedUpdate()
        {
            if (container != null && znet.IsValid())
            {
                if (inventory == null)
                {
                    inventory = container.m_inventory;
                }
                if (inventory != null)
                {
                    List<ItemDrop.ItemData> allItems = inventory.GetAllItems();
                    var itemCount = allItems.Count;

                    // Hides every shown model first, so an item removed since the last tick leaves
                    // no model behind.
                    for (int k = 0; k < activePotions.Length; k++)
                    {
                        if (activePotions[k] != null)
                        {
                            activePotions[k].SetActive(false);
                            activePotions[k] = null;
                        }
                    }

                    if (itemCount > 0)
                    {
                    
                        int l = 1;
                        foreach (ItemDrop.ItemData item in allItems)
                        {
                          
                            // Items map to slots in reverse order: with 3 items, the first gets
                            // index 2 and the last index 0; with 5 items, the first two get
                            // indices 4 and 3, so only the last three are shown.
                            var itemIndex = itemCount - l;
                            // An item beyond the trough's slots is not shown.
                            if (itemIndex < shelfSlots.Count && itemIndex < activePotions.Length)
                            {
                                checkSlot(shelfSlots[itemIndex], item.m_dropPrefab.name, itemIndex);
                            }
                            
                            l++;
                        }


                    }
                }
            }

        }

        /// <summary>
        /// Shows the child of slot named after the item prefab and records it at index; if the slot
        /// has no such child, the index is left empty. Because FixedUpdate clears every entry
        /// first, each call goes on to the lookup.
        /// </summary>
        private void checkSlot(GameObject slot, string name, int index)
        {
            if (activePotions[index] != null && activePotions[index].name == name)
            {
                return;
            }
            var itemChild = slot.transform.Find(name);
            
            if (itemChild == null)
            {
                if (activePotions[index] != null)
                {
                    activePotions[index].SetActive(false);
                    activePotions[index] = null;
                }
                return;
            }
            // The previous model is hidden before the new one takes its index, so only one model
            // per slot stays active.
            if (activePotions[index] != null)
            {
                activePotions[index].SetActive(false);
            }

            activePotions[index] = itemChild.gameObject;
            activePotions[index].SetActive(true);
        }


    }

}
