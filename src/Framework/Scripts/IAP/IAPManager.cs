/*
 * Drives Unity IAP: it registers the product list, initializes purchasing, starts purchases and
 * routes the store's purchase callbacks through a chosen validation mode back to the caller.
 * Products come either from the IAPItems list set in the inspector (LOCAL mode) or from a PlayFab
 * store fetched once PlayfabManager reports a connection (PLAYFAB mode). After UnityPurchasing
 * calls OnInitialized, the controller and extension provider are kept and each item receives its
 * store metadata. BuyItem stores the success and error callbacks in fields, and ProcessPurchase or
 * OnPurchaseFailed invokes them later, so only the latest purchase's callbacks can be reached.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PlayFab.ClientModels;
using Telvano.Debugging;
using UnityEngine;
using UnityEngine.Purchasing;
using RenmeNex;

namespace Telvano.IAP
{
    public class IAPManager : Singleton<IAPManager>, IStoreListener
    {
        // -=-=-=-=-=-=-=-=-=-=- CONFIGURACIÓN -=-=-=-=-=-=-=-=-=-=-

        public enum StoreItemsMode {
            LOCAL,
            PLAYFAB
        }

        /// <summary>
        /// Chooses how ProcessPurchase confirms a purchase on a device; it is ignored in the
        /// editor, where the purchase is passed straight to the success callback.
        /// </summary>
        public ValidationMode CurrentValidationMode;

        public OnEvent OnIAPInitialized;

        public TestingDevicesDataModel TestingDevices;

        /// <summary>
        /// Read only in Awake and OnDestroy, so changing it after the component wakes does not
        /// change how initialization starts.
        /// </summary>
        public StoreItemsMode CurrentStoreItemsMode = StoreItemsMode.LOCAL;

        public string GoogleStoreId;

        public string IOSStoreId;

        /// <summary>
        /// Filled only in PLAYFAB mode, from the fetched store's id.
        /// </summary>
        [Header("Solo para saber que tienda se usa realmente.")]
        public string CurrentStoreId;

        // Lista de aitemsp que stán en el sistema (contiene sus equivalencias en las distintas tiendas).
        public List<IAPCoreItem> IAPItems = new List<IAPCoreItem>();

        /// <summary>
        /// Consulted only in LOCAL mode; PLAYFAB mode initializes from the connection handler
        /// instead.
        /// </summary>
        public bool AutoInit = true;


        // -=-=-=-=-=-=-=-=-=-=- DELEGADOS -=-=-=-=-=-=-=-=-=-=-

        public delegate void OnEvent ();


        // -=-=-=-=-=-=-=-=-=-=- VARIABLES -=-=-=-=-=-=-=-=-=-=-

        public IStoreController StoreController { get; private set; }
        public IExtensionProvider StoreExtensionProvider { get; private set; }

        /// <summary>
        /// Overwritten by each BuyItem call, so a result arriving after another BuyItem call
        /// reports to the newer callbacks.
        /// </summary>
        private Action<PurchaseEventArgs> m_currentOnIAPSuccess;
        private Action<IAPErrors> m_currentOnIAPError;

        /// <summary>
        /// Used only by the LOCAL_AND_EXTERNAL mode, and must be set through
        /// SetExternalReceiptValidator before a purchase in that mode.
        /// </summary>
        private IAPCoreReceiptValidator m_externalValidator = null;


        // -=-=-=-=-=-=-=-=-=-=- Monobehavior -=-=-=-=-=-=-=-=-=-=-

        private void Awake ()
        {
            // In PLAYFAB mode initialization waits on PlayfabManager's OnConnected event;
            // OnDestroy removes the same handler so that a destroyed manager is not called back.
            if (CurrentStoreItemsMode == StoreItemsMode.LOCAL){
                if(AutoInit){
                    InitializePurchasing();
                }
            }
            else if (CurrentStoreItemsMode == StoreItemsMode.PLAYFAB){
                PlayfabManager.Instance.OnConnected += InitializePurchasingFromPlayfab;
            }
        }

        private void OnDestroy ()
        {
            if (CurrentStoreItemsMode == StoreItemsMode.PLAYFAB){
                PlayfabManager.Instance.OnConnected -= InitializePurchasingFromPlayfab;
            }
        }


        // -=-=-=-=-=-=-=-=-=-=- UTILIDADES PÚBLICAS -=-=-=-=-=-=-=-=-=-=-

        public void BuyItem (string itemId, Action<PurchaseEventArgs> onSuccess, Action<IAPErrors> onError)
        {
            // The callbacks are stored before the lookup so that ProcessPurchase and
            // OnPurchaseFailed can reach them later.
            m_currentOnIAPSuccess = onSuccess;
            m_currentOnIAPError = onError;

            foreach (IAPCoreItem iapItem in IAPItems){
                if (iapItem.ItemId == itemId){
                    // If the store is not initialized yet, the method still returns below without
                    // calling either callback; a product that is missing or unavailable is only
                    // logged.
                    if (IsInitialized()){
                        Product product = StoreController.products.WithID(itemId);

                        if (product != null && product.availableToPurchase){
                            Debugger.Log("UNITYIAP", string.Format("Purchasing product asychronously: '{0}'", product.definition), null);
                            StoreController.InitiatePurchase(product);
                        }
                        else{
                            Debugger.LogError("UNITYIAP", string.Format("BuyProductID: FAIL. Not purchasing product '{0}', either is not found or is not available for purchase", product != null ? product.definition.id : itemId), null);
                        }
                    }
                    return;
                }
            }

            // Reached only when no IAPItems entry has this id.
            onError(IAPErrors.ITEM_NOT_FOUND);
        }

        public void SetExternalReceiptValidator (IAPCoreReceiptValidator validator)
        {
            m_externalValidator = validator;
        }


        // -=-=-=-=-=-=-=-=-=-=- UTILIDADES PRIVADAS -=-=-=-=-=-=-=-=-=-=-

        public void InitializePurchasingFromPlayfab()
        {
            // Every platform other than iPhone, including the editor and Android, uses the Google
            // store id.
            string playfabStoreId = Application.platform == RuntimePlatform.IPhonePlayer ? IOSStoreId : GoogleStoreId;
            PlayfabManager.Instance.GetStore(playfabStoreId, store => {
                CurrentStoreId = store.StoreId;
                Debugger.Log("PLAYFAB", $"Obtenidos {store.Store.Count} de Playfab.", null);
                // Replaces the inspector list entirely with the PlayFab store contents.
                IAPItems = new List<IAPCoreItem>();
                foreach (PlayfabDataModelBase.StoreItemModel item in store.Store){
                    IAPCoreItem iapCoreItem = new IAPCoreItem(item.ItemId, item.ItemClass);
                    iapCoreItem.StoreIds = new IAPStoreIds();
                    // Only the id for the running platform is set, so InitializePurchasing
                    // registers each of these items under a single store.
                    iapCoreItem.StoreIds.GooglePlayId = Application.platform == RuntimePlatform.IPhonePlayer ? null : item.StoreId;
                    iapCoreItem.StoreIds.AppStoreId = Application.platform == RuntimePlatform.IPhonePlayer ? item.StoreId : null;
                    IAPItems.Add(iapCoreItem);
                    Debugger.Log("PLAYFAB", $"Añadido {item.ItemId} de Playfab.", null);
                }
                // Initialization runs only after a successful store fetch; the empty failure
                // callback leaves purchasing uninitialized.
                InitializePurchasing();
            }, () => {

            });
        }

        /// <summary>
        /// Registers every item as a Consumable under its ItemId, mapped to whichever store ids it
        /// has; the outcome arrives later through OnInitialized or OnInitializeFailed.
        /// </summary>
        public void InitializePurchasing ()
        {
            Debugger.Log("UNITYIAP", "Inicializando tienda... -> IAPItems.Count = " + IAPItems.Count, null);
            ConfigurationBuilder builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());

            foreach (IAPCoreItem item in IAPItems){
                if (item.StoreIds.GooglePlayId != null && item.StoreIds.AppStoreId != null){
                    builder.AddProduct(item.ItemId, ProductType.Consumable, new IDs
                    {
                        {item.StoreIds.AppStoreId, AppleAppStore.Name},
                        {item.StoreIds.GooglePlayId, GooglePlay.Name},
                    });
                }
                else if(item.StoreIds.GooglePlayId != null){
                    builder.AddProduct(item.ItemId, ProductType.Consumable, new IDs
                    {
                        {item.StoreIds.GooglePlayId, GooglePlay.Name},
                    });
                }
                else{
                    // Reached when GooglePlayId is null, so the item is registered under its App
                    // Store id alone.
                    builder.AddProduct(item.ItemId, ProductType.Consumable, new IDs
                    {
                        {item.StoreIds.AppStoreId, AppleAppStore.Name},
                    });
                }
            }

            UnityPurchasing.Initialize(this, builder);
        }

        /// <summary>
        /// Both values are set together in OnInitialized, so this becomes true only after a
        /// successful initialization.
        /// </summary>
        private bool IsInitialized ()
        {
            return StoreController != null && StoreExtensionProvider != null;
        }

        public void OnInitialized (IStoreController controller, IExtensionProvider extensions)
        {
            Debugger.Log("UNITYIAP", "IAPs inicializadas.", null);
            StoreController = controller;
            StoreExtensionProvider = extensions;

            // Copies the store metadata, such as the localized price and currency, onto the
            // matching IAPCoreItem; products with no matching item are skipped.
            foreach (Product product in controller.products.all){
                foreach (IAPCoreItem iapItem in IAPItems){
                    if (iapItem.ItemId == product.definition.id){
                        Debugger.Log("UNITYIAP", "OnInitialized, Product: " + product.definition.id + " " + product.metadata.localizedPriceString, null);
                        iapItem.StoreMetadata = product.metadata;
                        break;
                    }
                }
            }

            if (OnIAPInitialized != null) OnIAPInitialized();
        }

        /// <summary>
        /// Only logs: OnIAPInitialized is not raised and IsInitialized stays false, so later
        /// BuyItem calls return without starting a purchase.
        /// </summary>
        public void OnInitializeFailed (InitializationFailureReason error)
        {
            Debugger.Log("UNITYIAP", "Error inicializando IAPs: " + error.ToString(), null);
        }

        /// <summary>
        /// Reports every store failure reason to the caller as IAPErrors.OTHER.
        /// </summary>
        public void OnPurchaseFailed (Product product, PurchaseFailureReason error)
        {
            Debugger.Log("UNITYIAP", "Error comprando producto:" + product.definition.id + " Razon: " + error.ToString(), null);

            if (m_currentOnIAPError != null)
                m_currentOnIAPError(IAPErrors.OTHER);
        }

        /// <summary>
        /// Returns Complete on every path, whatever the validation outcome; the validators' results
        /// reach the game only through the stored callbacks.
        /// </summary>
        public PurchaseProcessingResult ProcessPurchase (PurchaseEventArgs args)
        {
            if (UnityEngine.Application.isEditor){
                m_currentOnIAPSuccess(args);
            }
            else{
                switch (CurrentValidationMode)
                {
                    case ValidationMode.LOCAL:{
                        Debugger.Log("UNITYIAP", "Validando localmente...", null);
                        LocalReceiptValidator validator = new LocalReceiptValidator(this);
                        validator.Validate(args, (PurchaseEventArgs result) =>
                        {
                            Debugger.Log("UNITYIAP", "Validación local CORRECTA. Notificamos éxito.", null);
                            if (m_currentOnIAPSuccess != null)
                                m_currentOnIAPSuccess(result);
                        }, () =>{
                            Debugger.Log("UNITYIAP", "Validación local FALLIDA. Notificamos fallo.", null);
                            if (m_currentOnIAPError != null)
                                m_currentOnIAPError(IAPErrors.LOCAL_VALIDATION_ERROR);
                        });
                        break;
                    }
                    case ValidationMode.LOCAL_AND_EXTERNAL:{
                        LocalReceiptValidator validator = new LocalReceiptValidator(this);
                        validator.Validate(args, (PurchaseEventArgs args2) =>
                        {
                            Debugger.Log("UNITYIAP", "Validación local CORRECTA. Procedemos a validación externa.", null);
                            // The external step starts only after local validation passes, and
                            // each stage reports its own error code on failure.
                            m_externalValidator.Validate(args, (PurchaseEventArgs args3) =>
                            {
                                Debugger.Log("UNITYIAP", "Validación externa CORRECTA. Notificamos éxito.", null);
                                if (m_currentOnIAPSuccess != null)
                                    m_currentOnIAPSuccess(args3);
                            }, () =>{
                                Debugger.Log("UNITYIAP", "Validación externa FALLIDA. Notificamos éxito.", null);
                                if (m_currentOnIAPError != null)
                                    m_currentOnIAPError(IAPErrors.EXTERNAL_VALIDATION_ERROR);
                            });
                        }, () =>
                         {
                             Debugger.Log("UNITYIAP", "Validación local FALLIDA. Notificamos fallo.", null);
                             if (m_currentOnIAPError != null)
                                 m_currentOnIAPError(IAPErrors.LOCAL_VALIDATION_ERROR);
                         });
                        break;
                    }
                    // The TESTING modes skip receipt checks and force the outcome.
                    case ValidationMode.TESTING_SUCCESS:
                        if (m_currentOnIAPSuccess != null)
                            m_currentOnIAPSuccess(args);
                        break;

                    case ValidationMode.TESTING_ERROR:
                        if (m_currentOnIAPError != null)
                            m_currentOnIAPError(IAPErrors.TESTING_ERROR);
                        break;
                }
            }

            return PurchaseProcessingResult.Complete;
        }


        /// <summary>
        /// Returns null when no item matches; SingleOrDefault throws if two items share the id.
        /// </summary>
        public IAPCoreItem GetItem (string id)
        {
            return IAPItems.SingleOrDefault(item => item.ItemId == id);
        }

        /// <summary>
        /// Requires an initialized store and an id it knows, because the lookup result is
        /// dereferenced directly; the two methods below share this rule.
        /// </summary>
        public string GetLocalizedPrice (string itemId)
        {
            return StoreController.products.WithID(itemId).metadata.localizedPriceString;
        }

        public string GetIsoCurrencyCode (string itemId)
        {
            return StoreController.products.WithID(itemId).metadata.isoCurrencyCode;
        }

        public decimal GetPrice(string itemId)
        {
            return StoreController.products.WithID(itemId).metadata.localizedPrice;
        }

        /// <summary>
        /// Editor and Android resolve to the Google Play id, every other platform to the App Store
        /// id; an unknown item yields an empty string.
        /// </summary>
        public string GetStoreId (string itemId)
        {
            foreach (IAPCoreItem item in IAPItems){
                if (item.ItemId == itemId){
                    if (Application.isEditor || Application.platform == RuntimePlatform.Android){
                        return item.StoreIds.GooglePlayId;
                    }

                    return item.StoreIds.AppStoreId;
                }
            }

            return string.Empty;
        }
    }
}
