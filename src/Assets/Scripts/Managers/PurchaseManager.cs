using UnityEngine;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Security.Cryptography;
using System.Text;
using DRAVATRO.MiniJSON;

public class PurchaseManager : Singleton<PurchaseManager> {

    /// <summary>
    /// Purchase callback.
    /// </summary>
    public delegate void Callback(OPERATION_STATE ao_State, string ao_Information, string ao_2ndInfo);
    public delegate void RestoreCallback(Dictionary<string, object> ao_ProductInfo);

    /// <summary>
    /// Purchase operation state.
    /// </summary>
    public enum OPERATION_STATE
    {
        SUCCESS = 0,
        FAILED,
        CANCELLED,
    }

    /// <summary>
    /// Product information list.
    /// </summary>
    private List<ProductInformation> m_ProductList;

    /// <summary>
    /// Product information list.
    /// </summary>
    private List<ProductInformation> m_UnknownProductList;

    /// <summary>
    /// Purchase information list.
    /// </summary>
    private List<PurchaseInformation> m_PurchaseList;

    /// <summary>
    /// Purchase information list that are in validation process.
    /// </summary>
    private List<PurchaseInformation> m_ConfirmingPurchaseList;

    /// <summary>
    /// The m_ InvalidProductID list.
    /// </summary>
    private List<string> m_InvalidProductIDList;

    /// <summary>
    /// The current callback.
    /// </summary>
    private Callback m_CurrentCallback;

#region RestoreTransactions_VARIABLES
    private List<string> mo_RestoredProductNameList = new List<string>();
    private List<string> mo_UnknownRestoredSKUList = new List<string>();
    public event RestoreCallback m_RestoreProductEvent;
#endregion

    /// <summary>
    /// Is there a request waiting for result?
    /// </summary>
    private bool m_WaitingForResult;

    /// <summary>
    /// Is connected to the library?
    /// </summary>
    private bool m_IsConnected;
    
    /// <summary>
    /// The validation server address.
    /// </summary>
    private string m_ValidationServerAddress = string.Empty;
    
    /// <summary>
    /// The client ID.
    /// </summary>
    private string m_ClientID = string.Empty;

    /// <summary>
    /// Automatically connect to store when the game starts?
    /// </summary>
    public bool m_AutoConnection = true;

    /// <summary>
    /// The transaction counter.
    /// </summary>
    private int m_TransactionCounter;

    /// <summary>
    /// Will reset the purchase callback as null, when the process finishes?
    /// </summary>
    private bool m_ResetPurchaseCallback = true;

    /// <summary>
    /// The mb_ was previously connected.
    /// </summary>
    private bool mb_WasPreviouslyConnected;

    /// <summary>
    /// The last failed transaction information.
    /// </summary>
    private Dictionary<string, object> m_LastFailedTransactionInfo = new Dictionary<string, object>();

    /// <summary>
    /// The mo_ validating purchase.
    /// </summary>
    private PurchaseInformation mo_ValidatingPurchase;

    /// <summary>
    /// The native purchases manager instance.
    /// </summary>
    private AndroidJavaObject m_PurchasesManager;

    /// <summary>
    /// Product information class.
    /// </summary>
    public class ProductInformation
    {
        /// <summary>
        /// The ID of the product.
        /// </summary>
        protected internal string m_ID;

        /// <summary>
        /// The name of the product.
        /// </summary>
        protected internal string m_Name;

        /// <summary>
        /// The product description.
        /// </summary>
        protected internal string m_Description;

        /// <summary>
        /// The unit price of the product.
        /// </summary>
        protected internal float m_Price;

        /// <summary>
        /// The currency symbol.
        /// </summary>
        protected internal string m_Currency;

        /// <summary>
        /// The currency code.
        /// </summary>
        protected internal string m_CurrencyCode;

        /// <summary>
        /// The formatted price for the store.
        /// </summary>
        protected internal string m_FormattedPrice;

        protected internal ProductInformation()
        {
            m_ID = string.Empty;
            m_Name = string.Empty;
            m_Description = string.Empty;
            m_Price = 0.0f;
            m_Currency = string.Empty;
            m_CurrencyCode = string.Empty;
            m_FormattedPrice = string.Empty;
        }

        /// <summary>
        /// Gets the product name.
        /// </summary>
        /// <returns>Product name.</returns>
        public string GetName()
        {
            return m_Name;
        }

        /// <summary>
        /// Gets the product ID.
        /// </summary>
        /// <returns>Product ID.</returns>
        public string GetID()
        {
            return m_ID;
        }

        /// <summary>
        /// Gets the product description.
        /// </summary>
        /// <returns>Product description.</returns>
        public string GetDescription()
        {
            return m_Description;
        }

        /// <summary>
        /// Gets the product price.
        /// </summary>
        /// <returns>Product price.</returns>
        public float GetPrice()
        {
            return m_Price;
        }

        /// <summary>
        /// Gets the currency symbol.
        /// </summary>
        /// <returns>Currency symbol.</returns>
        public string GetCurrencySymbol()
        {
            return m_Currency;
        }

        /// <summary>
        /// Gets the currency code.
        /// </summary>
        /// <returns>Currency code.</returns>
        public string GetCurrencyCode()
        {
            return m_CurrencyCode;
        }

        public string GetFormattedPrice()
        {
            return m_FormattedPrice;
        }
    }

    /// <summary>
    /// Purchase information class.
    /// </summary>
    public class PurchaseInformation
    {
        /// <summary>
        /// The transaction identifier. (Needed for repairing a failed transaction or confirming a OneTimePad error).
        /// </summary>
        protected internal string m_TransactionID;

        /// <summary>
        /// The product identifier.
        /// </summary>
        protected internal string m_ProductID;

        /// <summary>
        /// The quantity of the purchased product.
        /// </summary>
        protected internal int m_Quantity;

        /// <summary>
        /// The receipt of the purchase provided by the market. (Needed for ReceiptVerification).
        /// </summary>
        protected internal string m_Receipt;

        /// <summary>
        /// The product information associated with this purchase.
        /// </summary>
        protected internal ProductInformation m_AssociatedProduct;

        /// <summary>
        /// The transaction identifier given by the device. (Not present in iOS release).
        /// </summary>
        protected internal string m_DeviceTransactionID;

        /// <summary>
        /// The JSON formatted receipt of the transaction. (Not present in iOS release).
        /// </summary>
        protected internal string m_JSON;

        /// <summary>
        /// The signature of the transaction JSON. (Not present in iOS release).
        /// </summary>
        protected internal string m_Signature;

        /// <summary>
        /// The response code. (Not present in iOS release).
        /// </summary>
        protected internal int m_Response;

        /// <summary>
        /// The one time key.
        /// </summary>
        protected internal string m_OneTimeKey;

        /// <summary>
        /// The one time pad.
        /// </summary>
        protected internal string m_OneTimePad;

        /// <summary>
        /// The m_ random string.
        /// </summary>
        protected internal string m_RandomString;

        protected internal PurchaseInformation()
        {
            m_TransactionID = string.Empty;
            m_ProductID = string.Empty;
            // Quantity defaults to 1, and TransactionSuccess overwrites it from the store data.
            m_Quantity = 1;
            m_Receipt = string.Empty;
            m_AssociatedProduct = null;
            m_DeviceTransactionID = string.Empty;
            m_JSON = string.Empty;
            m_Signature = string.Empty;
            m_Response = 0;
            ResetInternals();
        }

        /// <summary>
        /// Resets the internals.
        /// </summary>
        protected internal void ResetInternals()
        {
            m_OneTimeKey = string.Empty;
            m_OneTimePad = string.Empty;
            m_RandomString = string.Empty;
        }

        /// <summary>
        /// Gets the transaction ID.
        /// </summary>
        /// <returns>Transaction ID.</returns>
        public string GetTransactionID()
        {
            return m_TransactionID;
        }

        /// <summary>
        /// Gets the product ID.
        /// </summary>
        /// <returns>Product ID.</returns>
        public string GetProductID()
        {
            return m_ProductID;
        }

        /// <summary>
        /// Gets the quantity of the purchase.
        /// </summary>
        /// <returns>Purchase quantity.</returns>
        public int GetQuantity()
        {
            return m_Quantity;
        }

        /// <summary>
        /// Gets the product information associated with this purchase.
        /// </summary>
        /// <returns>Product information.</returns>
        public ProductInformation GetAssociatedProduct()
        {
            return m_AssociatedProduct;
        }

        /// <summary>
        /// Gets the transaction ID assigned by the device.
        /// </summary>
        /// <returns>Transaction ID.</returns>
        public string GetDeviceTransactionID()
        {
            return m_DeviceTransactionID;
        }

        /// <summary>
        /// Gets the receipt data of the purchase in binary format.
        /// </summary>
        /// <returns>Receipt.</returns>
        public byte[] GetReceipt()
        {
            return new byte[0];
        }

        /// <summary>
        /// Gets the JSON formatted receipt.
        /// </summary>
        /// <returns>Receipt.</returns>
        public string GetJSON()
        {
            return m_JSON;
        }

        /// <summary>
        /// Gets the signature of the transaction JSON.
        /// </summary>
        /// <returns>Transaction signature.</returns>
        public string GetSignature()
        {
            return m_Signature;
        }

        /// <summary>
        /// Gets the response code.
        /// </summary>
        /// <returns>Response code.</returns>
        public int GetResponseCode()
        {
            return m_Response;
        }
    }
    
    public void Start () 
    {
        m_ProductList = new List<ProductInformation>();
        m_UnknownProductList = new List<ProductInformation>();
        m_PurchaseList = new List<PurchaseInformation>();
        m_ConfirmingPurchaseList = new List<PurchaseInformation>();
        m_InvalidProductIDList = new List<string>();
        m_CurrentCallback = null;
        m_WaitingForResult = false;
        mo_RestoredProductNameList.Clear();
        mo_UnknownRestoredSKUList.Clear();

        m_ClientID = PluginPlatformData.Instance.GetData("Purchases", "ClientID");
        m_ValidationServerAddress = PluginPlatformData.Instance.GetData("Purchases", "ValidationServer");

        // On Google Android the market ID replaces the configured client ID. This must happen
        // before Connect passes the ID to the plugin.
        if(ApplicationSettings.GetPlatform() == ApplicationSettings.Platform.Platform_Android && ApplicationSettings.GetPlatformType() == ApplicationSettings.PlatformType.Type_Android_Google)
        {
            m_ClientID = ApplicationSettings.GetMarketID();
        }

        // The native object must exist before Connect. Every plugin wrapper below returns false or
        // empty when it is null.
        InternalInit ();

        if(m_AutoConnection == true)
        {
            Connect(null);
        }
    }

    /// <summary>
    /// Indicates if the library is still processing.
    /// </summary>
    /// <returns><c>true</c>, if still processing, <c>false</c> otherwise.</returns>
    public bool IsBusy()
    {
        return m_WaitingForResult;
    }

    public bool IsConnected()
    {
        return m_IsConnected;
    }

    /// <summary>
    /// Confirms if the library is ready to make purchases.
    /// </summary>
    /// <returns>Indicates if a GALDAVO_PURCHASE_MANAGER_GET_AVAILABLE_PRODUCTS or a GALDAVO_PURCHASE_MANAGER_PURCHASE_PRODUCT operation has already finished.</returns>
    public bool Connect(Callback ao_ConnectionCallback)
    {
        if(IsBusy() == true)
        {
            //The library is processing
            return false;
        }

        if(IsConnected() == true)
        {
            //Already connected
            return false;
        }

        m_CurrentCallback = ao_ConnectionCallback;

        // The GameObject name lets the native plugin address this object. IsBusy stays true until
        // the plugin sends the END state of the product list.
        if(ValnorexPurchaseManager_Init(name, m_ClientID, PluginPlatformData.Instance.GetData("Purchases", "ProductInfo")) == true)
        {
            m_WaitingForResult = true;
            return true;
        }

        m_CurrentCallback = null;
        return false;
    }

    /// <summary>
    /// Clears internal data and allows restoring the purchase library.
    /// </summary>
    /// <returns>Confirms the operation. In Android, there is not supposed to be a negative value.</returns>
    public bool Disconnect()
    {
        if(IsBusy() == true)
        {
            //The library is processing
            return false;
        }

        if(IsConnected() == false)
        {
            //Already disconnected
            return false;
        }

        // No native event reports a disconnect, so the flag is cleared here before asking the
        // plugin. The next Connect will be treated as a first connection.
        m_IsConnected = false; //Setting here as it is no longer managed by listeners.
        mb_WasPreviouslyConnected = false;

        return ValnorexPurchaseManager_Disconnect();
    }

    /// <summary>
    /// Gets a product information by ID.
    /// </summary>
    /// <returns>Product information if found.</returns>
    /// <param name="ao_ProductID">Product ID for search.</param>
    public ProductInformation GetProductInformationByID(string ao_ProductID, bool ab_ReturnNullProduct = false)
    {
        for(int li_ProductIt = 0; li_ProductIt < m_ProductList.Count; li_ProductIt++)
        {
            if(m_ProductList[li_ProductIt].GetID().Equals(ao_ProductID))
            {                               
                return m_ProductList[li_ProductIt];
            }
        }

        // When asked for a placeholder, the result is a new object that is not added to the list.
        // It keeps only the searched ID and fixed dummy price fields.
        if(ab_ReturnNullProduct == true)
        {
            return GetInvalidProductInfo(string.Empty, ao_ProductID);
        }

        return null;
    }

    /// <summary>
    /// Gets a product information by name.
    /// </summary>
    /// <returns>Product information if found.</returns>
    /// <param name="ao_ProductName">Product name for search.</param>
    public ProductInformation GetProductInformationByName(string ao_ProductName, bool ab_ReturnNullProduct = false)
    {
        for(int li_ProductIt = 0; li_ProductIt < m_ProductList.Count; li_ProductIt++)
        {
            if(m_ProductList[li_ProductIt].GetName().Equals(ao_ProductName))
            {                               
                return m_ProductList[li_ProductIt];
            }
        }

        if(ab_ReturnNullProduct == true)
        {
            return GetInvalidProductInfo(ao_ProductName, string.Empty);
        }

        return null;
    }

    /// <summary>
    /// Gets the available product list.
    /// </summary>
    /// <returns>Array of product information.</returns>
    public ProductInformation[] GetAvailableProductIDList()
    {
        return m_ProductList.ToArray();
    }

    /// <summary>
    /// Gets the list of active (Pending but invalidated) purchases.
    /// </summary>
    /// <returns>The array of purchase information.</returns>
    public PurchaseInformation[] GetPurchases()
    {
        return m_PurchaseList.ToArray();
    }

    /// <summary>
    /// Executes a purchase operation.
    /// </summary>
    /// <returns><c>true</c>, if the operation was initialized, <c>false</c> otherwise.</returns>
    /// <param name="ao_ProductName">Product name.</param>
    public bool Purchase(string ao_ProductName, int ai_Quantity, Callback ao_PurchaseCallback)
    {
        if(IsBusy() == true)
        {
            //The library is processing
            return false;
        }

        if(IsConnected() == false)
        {
            return false;
        }

        // A new purchase is refused while the store still holds unprocessed transactions. Call
        // ProcessPendingTransactions first.
        if(HasPendingTransactions() == true)
        {
            //There are transactions that should be processed before allowing a new purchase
            return false;
        }

        if(CanMakePurchases() == false)
        {
            //The library could not validate
            return false;
        }

        // A quantity of zero or less is treated as 1.
        if(ai_Quantity <= 0)
        {
            ai_Quantity = 1;
        }

        // Lookup is by display name, while the plugin receives the product's store ID.
        ProductInformation lo_Product = GetProductInformationByName(ao_ProductName);

        if(lo_Product == null)
        {
            //There is no product for this name or the product is was not loaded
            return false;
        }

        // Stale failure info is cleared so GetLastFailedTransactionInfo reflects only this
        // operation.
        m_LastFailedTransactionInfo.Clear();
        m_CurrentCallback = ao_PurchaseCallback;
        m_ResetPurchaseCallback = true;

        if(ValnorexPurchaseManager_PurchaseProduct(lo_Product.GetID(), ai_Quantity) == true)
        {
            m_WaitingForResult = true;
            return true;
        }

        // If the plugin refuses the request, the callback is dropped and IsBusy stays false. The
        // caller sees only the false return.
        m_CurrentCallback = null;
        return false;
    }

    /// <summary>
    /// Gets a purchase information by transaction ID.
    /// </summary>
    /// <returns>The purchase information.</returns>
    /// <param name="ao_TransactionID">The transaction identifier.</param>
    public PurchaseInformation GetPurchaseInformation(string ao_TransactionID)
    {
        for(int li_PurchaseIt = 0; li_PurchaseIt < m_PurchaseList.Count; li_PurchaseIt++)
        {
            if(m_PurchaseList[li_PurchaseIt].m_TransactionID.Equals(ao_TransactionID))
            {                               
                return m_PurchaseList[li_PurchaseIt];
            }
        }   
       
        return null;
    }

    /// <summary>
    /// Executes a restore transactions operation.
    /// </summary>
    /// <returns>Confirms the operation is being performed or was cancelled.</returns>
    public bool RestoreTransactions(Callback ao_RestoreCallback)
    {
        if(IsBusy() == true)
        {
            //The library is processing
            return false;
        }

        if(IsConnected() == false)
        {
            return false;
        }

        if(HasPendingTransactions() == true)
        {
            //There are transactions that should be processed before allowing a new purchase
            return false;
        }

        // A restore needs a callback because the restored names are delivered only through it.
        if(ao_RestoreCallback == null)
        {
            //The callback must be defined to retrieve the restored products
            return false;
        }

        // The lists are cleared only when a new restore starts. They accumulate through every
        // RestoredTransaction event until RestoreSuccess reads them.
        mo_RestoredProductNameList.Clear();
        mo_UnknownRestoredSKUList.Clear();

        m_CurrentCallback = ao_RestoreCallback;

        if(ValnorexPurchaseManager_RestoreTransactions() == true)
        {
            m_WaitingForResult = true;
            return true;
        }

        m_CurrentCallback = null;
        return false;
    }

    /// <summary>
    /// Indicates if there are previous transactions that need processing.
    /// </summary>
    /// <returns><c>true</c>, if the product has pending transactions, <c>false</c> otherwise.</returns>
    public bool HasPendingTransactions()
    {
        // While disconnected this reports false without asking the plugin. Purchase and
        // RestoreTransactions therefore skip the pending check too, but they are refused anyway by
        // their own connection check.
        if(IsConnected() == false)
        {
            return false;
        }

        return ValnorexPurchaseManager_HasPendingTransactions();
    }

    public bool ProcessPendingTransactions(Callback ao_TransactionCallback)
    {
        if(IsBusy() == true)
        {
            //The library is processing
            return false;
        }

        if(IsConnected() == false)
        {
            return false;
        }

        if(HasPendingTransactions() == false)
        {
            return false;
        }

        if(ao_TransactionCallback == null)
        {
            return false;
        }

        if(CanMakePurchases() == false)
        {
            //The library could not validate
            return false;
        }

        m_LastFailedTransactionInfo.Clear();
        m_CurrentCallback = ao_TransactionCallback;
        // Pending processing may deliver several TransactionSuccess events. Keeping the callback
        // prevents later ones from being dropped.
        m_ResetPurchaseCallback = false;

        if(ValnorexPurchaseManager_ProcessPendingTransactions() == true)
        {
            m_WaitingForResult = true;
            return true;
        }

        m_CurrentCallback = null;
        return false;
    }

    public string GetLocaleCountry()
    {
        return ValnorexPurchaseManager_GetLocaleCountry();
    }

    public Dictionary<string, object> GetLastFailedTransactionInfo()
    {
        // The stored info is handed over once. A second call returns an empty dictionary until
        // another failure occurs.
        Dictionary<string, object> lo_TransactionInfo = m_LastFailedTransactionInfo;
        m_LastFailedTransactionInfo = new Dictionary<string, object>();
        return lo_TransactionInfo;
    }

    /// <summary>
    /// Every call builds a fresh instance. Its name or ID is empty, whichever was not searched.
    /// </summary>
    private ProductInformation GetInvalidProductInfo(string ao_Name, string ao_ID)
    {
        ProductInformation lo_InvalidProduct = new ProductInformation();
        lo_InvalidProduct.m_ID = ao_ID;
        lo_InvalidProduct.m_Name = ao_Name;
        lo_InvalidProduct.m_Price = 5555.55f;
        lo_InvalidProduct.m_Currency = "$";
        lo_InvalidProduct.m_CurrencyCode = "USD";
        lo_InvalidProduct.m_Description = "Invalida product";
        lo_InvalidProduct.m_FormattedPrice = "5555.55$";

        return lo_InvalidProduct;
    }

    /// <summary>
    /// Confirms the library has a game secret key to validate transactions.
    /// </summary>
    /// <returns><c>true</c>, if the game can validate transactions, <c>false</c> otherwise.</returns>
    private bool CanMakePurchases()
    {
        //We only need this checks if there is validation in use
        if(string.IsNullOrEmpty(m_ValidationServerAddress) == false)
        {
            if(ValnorexSecurity.IsGameSecretKeySet() == false || ValnorexSecurity.IsSystemSecretKeySet() == false)
            {
                //The library cannot validate the transaction
                return false;
            }
        }

        return true;
    }
    
    /// <summary>
    /// Clears all data in the purchase manager.
    /// </summary>
    private void ClearData()
    {
        // The lists are cleared and then replaced, so any array returned earlier by ToArray is
        // unaffected.
        m_ProductList.Clear();
        m_PurchaseList.Clear();
        m_ConfirmingPurchaseList.Clear();

        m_ProductList = new List<ProductInformation>();
        m_UnknownProductList = new List<ProductInformation>();
        m_PurchaseList = new List<PurchaseInformation>();
        m_ConfirmingPurchaseList = new List<PurchaseInformation>();
        m_InvalidProductIDList = new List<string>();
        mo_RestoredProductNameList.Clear();
        mo_UnknownRestoredSKUList.Clear();
    }

    /// <summary>
    /// Event triggered in the begining and the ending of the product information loading.
    /// </summary>
    /// <param name="ao_State">Indicates in what state so far the loading is. (START or END).</param>
    private void NewProductListState(string ao_State)
    {
        if(ao_State.Equals("START"))
        {
            m_ProductList.Clear();
            m_UnknownProductList.Clear();
            m_InvalidProductIDList.Clear();
            // START marks the manager as connected and records whether it already was. A refresh
            // while connected therefore does not fire the connection callback again at END.
            mb_WasPreviouslyConnected = m_IsConnected;
            m_IsConnected = true;
        }
        else if(ao_State.Equals("END"))
        {
            if(m_CurrentCallback != null && mb_WasPreviouslyConnected == false)
            {
                // Success requires at least one named product. An empty or all-unnamed list
                // reports FAILED.
                if(m_ProductList.Count > 0)
                {
                    //The products are released
                    m_CurrentCallback(OPERATION_STATE.SUCCESS, string.Empty, string.Empty);
                }
                else
                {
                    m_CurrentCallback(OPERATION_STATE.FAILED, "No product information found", string.Empty);
                }

                m_CurrentCallback = null;   
            }

            // The busy flag is released at END even when the callback was not invoked because of a
            // reconnect refresh.
            m_WaitingForResult = false;
        }
    }

    /// <summary>
    /// Event triggered when the product information does not exist in the market.
    /// </summary>
    /// <param name="ao_ProductID">The product identifier requested.</param>
    private void InvalidProductID(string ao_ProductID)
    {
        m_InvalidProductIDList.Add(ao_ProductID);
    }

    /// <summary>
    /// Event triggered when the product information is sent.
    /// </summary>
    /// <param name="ao_ProductInformation">The ProductInformation parcelable.</param>
    private void NewProductInformation(string ao_ProductInformation)
    {
        if(string.IsNullOrEmpty(ao_ProductInformation) == true)
        {
            return;
        }

        Dictionary<string, object> lo_NewProductInfo = (Dictionary<string, object>)Json.Deserialize(ao_ProductInformation);

        // An entry missing any of these keys is dropped silently, so the product will not appear
        // in the list.
        if(lo_NewProductInfo.ContainsKey("ID") == false
           || lo_NewProductInfo.ContainsKey("Name") == false
           || lo_NewProductInfo.ContainsKey("Price") == false
           || lo_NewProductInfo.ContainsKey("Currency") == false
           || lo_NewProductInfo.ContainsKey("CurrencyCode") == false
           || lo_NewProductInfo.ContainsKey("FormattedCurrency") == false
           || lo_NewProductInfo.ContainsKey("Description") == false)
        {
            return;
        }
        
        string ls_Name = (string)lo_NewProductInfo["Name"];

        // Duplicates are detected by name, not ID. The first product with a given name wins.
        if(GetProductInformationByName(ls_Name) != null)
        {
            //Already added
            return;
        }

        ProductInformation lo_Product = new ProductInformation();
        lo_Product.m_ID = (string)lo_NewProductInfo["ID"];
        lo_Product.m_Name = ls_Name;
   
        //Checking Amazon workaround
        if(lo_NewProductInfo.ContainsKey("AmazonPrice") && ReturnExtensions.ResultToBool(lo_NewProductInfo["AmazonPrice"]) == true)
        {
            string ls_FormattedPrice = ReturnExtensions.ResultToString(lo_NewProductInfo["FormattedCurrency"]).Replace(',', '.');
            int li_AmountStart = -1;
            int li_AmountEnd = -1;

            for(li_AmountStart = 0; li_AmountStart < ls_FormattedPrice.Length; li_AmountStart++)
            {
                char lc_Current = ls_FormattedPrice[li_AmountStart];

                if(lc_Current >= '0' && lc_Current <= '9')
                {
                    break;
                }
            }

            if(li_AmountStart < ls_FormattedPrice.Length)
            {
                try
                {
                    //Now get the amount
                    bool lb_HasSeparator = false;

                    // The amount runs from the first digit through digits and at most one '.'. The
                    // second dot or any other character ends it. For "0.99 €" the amount is
                    // "0.99", ending at the space.
                    for(li_AmountEnd = li_AmountStart + 1; li_AmountEnd < ls_FormattedPrice.Length; li_AmountEnd++)
                    {
                        char lc_Current = ls_FormattedPrice[li_AmountEnd];

                        if(lc_Current < '0' || lc_Current > '9')
                        {
                            if(lc_Current == '.' && lb_HasSeparator == false)
                            {
                                lb_HasSeparator = true;
                            }
                            else
                            {
                                break;
                            }
                        }
                    }

                    // If the string starts with a digit, the currency is whatever follows the
                    // amount. Otherwise it is whatever precedes it.
                    if(li_AmountStart == 0)
                    {
                        //Format should be: 00.00$
                        if(li_AmountEnd < ls_FormattedPrice.Length)
                        {
                            lo_Product.m_Currency = ls_FormattedPrice.Substring(li_AmountEnd).Trim();    
                        }

                        lo_Product.m_Price = float.Parse(ls_FormattedPrice.Substring(0, li_AmountEnd).Trim(), CultureInfo.InvariantCulture);
                    }
                    else
                    {
                        //Format should be: $00.00
                        lo_Product.m_Currency = ls_FormattedPrice.Substring(0, li_AmountStart).Trim();
                        lo_Product.m_Price = float.Parse(ls_FormattedPrice.Substring(li_AmountStart, li_AmountEnd - li_AmountStart).Trim(), CultureInfo.InvariantCulture);
                    }

                }
                catch(System.Exception)
                {
                }
            }
        }
        else
        {
            //Standard Android workaround
            if(lo_NewProductInfo["Price"].GetType() == typeof(double))
            {
                lo_Product.m_Price = (float)((double)lo_NewProductInfo["Price"]);
            }
            else
            {
                lo_Product.m_Price = (long)lo_NewProductInfo["Price"];
            }
            
            lo_Product.m_Currency = (string)lo_NewProductInfo["Currency"];
        }

        lo_Product.m_CurrencyCode = (string)lo_NewProductInfo["CurrencyCode"];
        lo_Product.m_Description = (string)lo_NewProductInfo["Description"];
        lo_Product.m_FormattedPrice = (string)lo_NewProductInfo["FormattedCurrency"];       
        
        // Products with an empty name go to the unknown list. They are never found by name, and
        // they do not count toward a successful connection.
        if(string.IsNullOrEmpty(lo_Product.m_Name))
        {
            m_UnknownProductList.Add(lo_Product);
        }
        else
        {
            m_ProductList.Add(lo_Product);
        }
    }

    /// <summary>
    /// Event triggered when the user cancelled a purchase.
    /// </summary>
    /// <param name="ao_ProductID">Input from the library.</param>
    private void TransactionCancelled(string ao_ProductID)
    {
        if(m_CurrentCallback != null)
        {
            // The input is "productID" or "productID:transactionID". For example "coins:T1" gives
            // product "coins" and transaction "T1". When there is no colon the second info string
            // is empty.
            string[] las_ProductData = ao_ProductID.Split(':');
            string ls_TransactionID = string.Empty;

            if(las_ProductData.Length > 1)
            {
                ls_TransactionID = las_ProductData[1];
            }

            // An ID not in the product list makes GetProductInformationByID return null, and
            // GetName then throws. The exception is swallowed, the callback is skipped, and it is
            // still cleared below.
            try
            {
                m_CurrentCallback(OPERATION_STATE.CANCELLED, GetProductInformationByID(las_ProductData[0]).GetName(), ls_TransactionID);
            }
            catch(System.Exception)
            {
            }

            m_CurrentCallback = null;
        }

        m_WaitingForResult = false;
    }

    /// <summary>
    /// Event triggered when a transaction has failed.
    /// </summary>
    /// <param name="ao_Error">Input from the library.</param>
    private void TransactionFailed(string ao_Error)
    {
        if(m_CurrentCallback != null)
        {
            // The error JSON must carry "Reason" and "Transaction". It is also kept for
            // GetLastFailedTransactionInfo.
            m_LastFailedTransactionInfo = (Dictionary<string, object>)Json.Deserialize(ao_Error);
            m_CurrentCallback(OPERATION_STATE.FAILED, (string)m_LastFailedTransactionInfo["Reason"], (string)m_LastFailedTransactionInfo["Transaction"]);

            m_CurrentCallback = null;
        }

        m_WaitingForResult = false;
    }

    /// <summary>
    /// Event triggered when a transaction was successful.
    /// </summary>
    /// <param name="ao_TransactionInformation">Input from the library.</param>
    private void TransactionSuccess(string ao_TransactionInformation)
    {
        if(m_CurrentCallback != null)
        {
            Dictionary<string, object> lo_TransactionInfo = (Dictionary<string, object>)Json.Deserialize(ao_TransactionInformation);
            PurchaseInformation lo_PurchaseInfo = new PurchaseInformation();

            // The ID is local to this session, for example counter 7 gives "Purchase_0007". It is
            // padded to four digits, so 10000 gives "Purchase_10000". It is the key the validation
            // handlers use to find the purchase again.
            lo_PurchaseInfo.m_TransactionID = "Purchase_" + m_TransactionCounter.ToString("D4");
            m_TransactionCounter++;

            lo_PurchaseInfo.m_ProductID = (string)lo_TransactionInfo["ProductID"];
            // Integral JSON numbers arrive as long, hence the double cast. A fractional quantity
            // would fail this cast.
            lo_PurchaseInfo.m_Quantity = (int)((long)lo_TransactionInfo["Quantity"]);
            lo_PurchaseInfo.m_Receipt = (string)lo_TransactionInfo["Receipt"];
            lo_PurchaseInfo.m_AssociatedProduct = GetProductInformationByID(lo_PurchaseInfo.m_ProductID);

            if(lo_TransactionInfo.ContainsKey("TransactionID"))
            {
                lo_PurchaseInfo.m_DeviceTransactionID = (string)lo_TransactionInfo["TransactionID"];
            }

            if(lo_TransactionInfo.ContainsKey("JSON"))
            {
                lo_PurchaseInfo.m_JSON = (string)lo_TransactionInfo["JSON"];
            }

            if(lo_TransactionInfo.ContainsKey("Signature"))
            {
                lo_PurchaseInfo.m_Signature = (string)lo_TransactionInfo["Signature"];
            }

            if(lo_TransactionInfo.ContainsKey("Response"))
            {
                lo_PurchaseInfo.m_Response = ReturnExtensions.ResultToInt(lo_TransactionInfo["Response"]);
            }

            //If a validation server is used
            if(string.IsNullOrEmpty(m_ValidationServerAddress) == false)
            {
                if(m_ValidationServerAddress == "IAPValidation")
                {
                    mo_ValidatingPurchase = lo_PurchaseInfo;

                    if(Application.platform == RuntimePlatform.IPhonePlayer)
                    {
                    }
                    else if(Application.platform == RuntimePlatform.Android)
                    {
                        //Already validated by native code
                    }
                }
                else
                {
                    // External validation takes two server round trips keyed by our own
                    // transaction ID: "getonetimepad", then "purchase". The purchase is neither
                    // added to m_PurchaseList nor finished here. IsBusy stays true until
                    // m_ConfirmingPurchaseList empties.
                    m_ConfirmingPurchaseList.Add(lo_PurchaseInfo);

                    //Validate the transaction in a server
                    Singleton<ServerRequestManager>.Instance.SendRequest("getonetimepad",
                                                                     null,
                                                                     m_ValidationServerAddress,
                                                                     GetOneTimePadRequest,
                                                                     lo_PurchaseInfo.GetTransactionID());

                    // Only this external-server branch returns early. The "IAPValidation" branch
                    // above falls through to the immediate finish below, as when no server is set.
                    return;
                }
            }

            // Without external validation the purchase is recorded and finished right away. A
            // failed finish takes it back out of m_PurchaseList.
            mo_ValidatingPurchase = null;
            m_PurchaseList.Add(lo_PurchaseInfo);
            
            bool lb_CouldConsume = true;

            lb_CouldConsume = ValnorexPurchaseManager_FinishTransaction(lo_PurchaseInfo.m_Receipt);

            if(m_CurrentCallback != null)
            {
                try
                {
                    if(lb_CouldConsume == false)
                    {
                        m_PurchaseList.Remove(lo_PurchaseInfo);
                        // In this failure the transaction ID travels as the first info string and
                        // the reason as the second. This is the reverse of the other FAILED
                        // callbacks.
                        m_CurrentCallback(OPERATION_STATE.FAILED, lo_PurchaseInfo.m_TransactionID, "Could not consume product");
                    }
                    else
                    {
                        m_CurrentCallback(OPERATION_STATE.SUCCESS, lo_PurchaseInfo.m_TransactionID, string.Empty);
                    }
                }
                catch(System.Exception)
                {
                }

                // With m_ResetPurchaseCallback false (ProcessPendingTransactions), the callback
                // and the busy flag are kept so each pending transaction reports through the same
                // callback. PendingTransactionCompleted then clears the busy flag.
                if(m_ResetPurchaseCallback == true)
                {
                    m_CurrentCallback = null; 
                }
            }

            if(m_ResetPurchaseCallback == true)
            {
                m_WaitingForResult = false; 
            }
        }
    }

    /// <summary>
    /// Event triggered when the receipt verification is completed.
    /// </summary>
    /// <param name="ab_Success">If set to <c>true</c> indicates that the transaction is valid.</param>
    /// <param name="ai_Code">The server operation result code.</param>
    /// <param name="ao_Name">The item ID if the transaction was successful.</param>
    /// <param name="ao_Message">The message.</param>
    private void ReceiptVerificationCompletionHandler(bool ab_Success, int ai_Code, string ao_Name, string ao_Message)
    {
        if(ab_Success == true)
        {
            // This handler works on the single mo_ValidatingPurchase, which must be set before it
            // runs. It is used on both outcomes and cleared at the end.
            m_PurchaseList.Add(mo_ValidatingPurchase);
            
            if(m_CurrentCallback != null)
            {
                m_CurrentCallback(OPERATION_STATE.SUCCESS, mo_ValidatingPurchase.m_TransactionID, string.Empty);
                
                if(m_ResetPurchaseCallback == true)
                {
                    m_CurrentCallback = null;
                }
            }
        }
        else
        {
            //The validation has failed
            if(m_CurrentCallback != null)
            {
                m_CurrentCallback(OPERATION_STATE.FAILED, ao_Message, string.Empty);
                
                if(m_ResetPurchaseCallback == true)
                {
                    m_CurrentCallback = null;
                }
            }
        }

        // The store transaction is finished whether validation passed or failed.
        ValnorexPurchaseManager_FinishTransaction(mo_ValidatingPurchase.m_Receipt);

        if(m_ResetPurchaseCallback == true)
        {
            m_WaitingForResult = false; 
        }

        mo_ValidatingPurchase = null;
    }

    /// <summary>
    /// Receives a response from the native library.
    /// </summary>
    /// <param name="ao_ResponseFromLibrary">The response.</param>
    public void Receive(string ao_ResponseFromLibrary)
    {
    }

    private string GenerateRandomString(int ai_Length)
    {
        StringBuilder lo_Builder = new StringBuilder();
        byte[] lab_Byte = new byte[1];
        char lc_Char;

        // Bytes are drawn until one is below 234, which is 9 × 26. The kept values 0–233 then map
        // onto 'A'–'Z' exactly nine times each, so every letter is equally likely. Taking a raw
        // byte modulo 26 would favour the first ten letters, because 256 = 9 × 26 + 22.
        using(RandomNumberGenerator lo_Random = RandomNumberGenerator.Create())
        {
            for(int li_Count = 0; li_Count < ai_Length; li_Count++)
            {
                do
                {
                    lo_Random.GetBytes(lab_Byte);
                }
                while(lab_Byte[0] >= 234);

                lc_Char = (char)('A' + (lab_Byte[0] % 26));
                lo_Builder.Append(lc_Char);
            }
        }

        return lo_Builder.ToString();
    }

    /// <summary>
    /// Event triggered when the request for one time pad has finished.
    /// </summary>
    /// <param name="ai_RequestResultCode">The server response.</param>
    /// <param name="ao_RequestData">The result data.</param>
    /// <param name="ao_UserData">The transaction ID used as an input.</param>
    private void GetOneTimePadRequest(int ai_RequestResultCode, Dictionary<string, object> ao_RequestData, object ao_UserData)
    {
        PurchaseInformation lo_TransactionInfo = GetConfirmingPurchase((string)ao_UserData);

        // The transaction ID is no longer in m_ConfirmingPurchaseList, so the response is ignored
        // without invoking the callback.
        if(lo_TransactionInfo == null)
        {
            //The implementing code was disposed. Do nothing
            return;
        }

        string ls_ResultString = lo_TransactionInfo.GetProductID() + " (Unknown OneTimePad error)";

        if(ai_RequestResultCode == ServerRequestManager.SUCCESS)
        {
            //SUCCESS
            try
            {
                lo_TransactionInfo.m_OneTimeKey = (string)ao_RequestData["onetimekey"];
                lo_TransactionInfo.m_OneTimePad = (string)ao_RequestData["onetimepad"];
                // Eight random letters are stored on the purchase because PurchaseValidation needs
                // the same value to rebuild the signature text.
                lo_TransactionInfo.m_RandomString = GenerateRandomString(8);

                ProductInformation lo_Product = lo_TransactionInfo.GetAssociatedProduct();
           
                Dictionary<string, object> lo_UploadDictionary = new Dictionary<string, object>();
        
                // Only the last dot-separated segment is sent as the item ID, for example
                // "com.game.coins" becomes "coins". The same segment goes into the validation
                // text.
                string[] las_Data = lo_Product.GetID().Split('.');
                string ls_ProductID = las_Data[las_Data.Length - 1];
                     
                lo_UploadDictionary.Add("itemid", ls_ProductID);
                lo_UploadDictionary.Add("price", lo_Product.GetPrice().ToString());
                lo_UploadDictionary.Add("currency", lo_Product.GetCurrencyCode());
                lo_UploadDictionary.Add("rand", lo_TransactionInfo.m_RandomString);
                lo_UploadDictionary.Add("key", lo_TransactionInfo.m_OneTimeKey);

                // The validation text is
                // "deviceID-itemid-price-currency-receipt-platform-rand-pad". The price and
                // platform strings used here are the same ones uploaded as "price" and "ostype".
                string ls_ValidationData = ServerRequestManager.GetSafeDeviceID();
                ls_ValidationData += "-" + ls_ProductID;
                ls_ValidationData += "-" + lo_Product.GetPrice().ToString();
                ls_ValidationData += "-" + lo_Product.GetCurrencyCode();
                ls_ValidationData += "-" + lo_TransactionInfo.m_Receipt;
                ls_ValidationData += "-" + ApplicationSettings.GetGenericPlatformName().ToLower();
                ls_ValidationData += "-" + lo_TransactionInfo.m_RandomString;
                ls_ValidationData += "-" + lo_TransactionInfo.m_OneTimePad;

                lo_UploadDictionary.Add("validation", ValnorexSecurity.CreateValidation(ls_ValidationData));
                lo_UploadDictionary.Add("ostype", ApplicationSettings.GetGenericPlatformName().ToLower());
                lo_UploadDictionary.Add("receipt", lo_TransactionInfo.m_Receipt);
                
                Singleton<ServerRequestManager>.Instance.SendRequest("purchase",
                    lo_UploadDictionary,
                    m_ValidationServerAddress,
                    PurchaseValidation,
                    lo_TransactionInfo.GetTransactionID());

                // On success this handler ends here. PurchaseValidation then owns the confirming
                // entry and the busy flag.
                return;
            }
            catch(System.Exception lo_Exception)
            {
                ls_ResultString = lo_TransactionInfo.GetProductID() + "(System OneTimePad exception: " + lo_Exception.Message + " )";
            }
        }
        else
        {
            if(ao_RequestData.ContainsKey(ServerRequestManager.KEY_ERROR_ID) && ao_RequestData[ServerRequestManager.KEY_ERROR_ID] != null)
            {
                int li_ErrorID = ReturnExtensions.ResultToInt(ao_RequestData[ServerRequestManager.KEY_ERROR_ID]);

                //Could not connect or handle request. Return an error message accordingly

                if(li_ErrorID == 65536 || li_ErrorID == 131072)
                {
                    ls_ResultString = (string)ao_RequestData[ServerRequestManager.KEY_ERROR_INFO];
                }
            }
        }
         
        // On any one-time-pad failure the entry is dropped and its internals cleared, but
        // FinishTransaction is not called. The store transaction remains pending for
        // ProcessPendingTransactions.
        m_ConfirmingPurchaseList.Remove(lo_TransactionInfo);
        lo_TransactionInfo.ResetInternals();

        if(m_CurrentCallback != null)
        {
            m_CurrentCallback(OPERATION_STATE.FAILED, ls_ResultString, string.Empty);
            
            if(m_ResetPurchaseCallback == true)
            {
                m_CurrentCallback = null;
            }
        }

        // Several purchases can be validating at once. IsBusy is cleared only when the last one
        // has finished.
        if(m_ConfirmingPurchaseList.Count == 0)
        {
            m_WaitingForResult = false; 
        }
    }

    /// <summary>
    /// Event triggered when the purchase validation request has finished.
    /// </summary>
    /// <param name="ai_RequestResultCode">The server response.</param>
    /// <param name="ao_RequestData">The result data.</param>
    /// <param name="ao_UserData">The transaction ID used as an input.</param>
    private void PurchaseValidation(int ai_RequestResultCode, Dictionary<string, object> ao_RequestData, object ao_UserData)
    {
        PurchaseInformation lo_TransactionInfo = GetConfirmingPurchase((string)ao_UserData);

        if(lo_TransactionInfo == null)
        {
            //The implementing code was disposed. Do nothing
            return;
        }

        OPERATION_STATE le_FinalState = OPERATION_STATE.FAILED;
        string ls_ResultString = lo_TransactionInfo.GetProductID() + " (Unknown error)";
        bool lb_ShouldConsume = false;

        // The entry leaves the confirming list before any parsing. Every exit below therefore
        // leaves it out, including the exception path, and the empty-list check at the end can
        // release IsBusy.
        m_ConfirmingPurchaseList.Remove(lo_TransactionInfo);

        if(ai_RequestResultCode == ServerRequestManager.SUCCESS)
        {
            //Get the data to validate
            try
            {
                string ls_ResponseSignature = (string)ao_RequestData["signature"];
                string ls_ValidationData = ReturnExtensions.ResultToString(ao_RequestData["device_id"]);

                ls_ValidationData += "-" + ReturnExtensions.ResultToString(ao_RequestData["product_id"]);
                ls_ValidationData += "-" + ReturnExtensions.ResultToString(ao_RequestData["transaction_id"]);
                ls_ValidationData += "-" + lo_TransactionInfo.m_RandomString;
                ls_ValidationData += "-" + lo_TransactionInfo.m_OneTimePad;

                string ls_LocalSignature = ValnorexSecurity.CreateValidation(ls_ValidationData);

                // The server signature must equal one rebuilt locally from
                // "device_id-product_id-transaction_id-rand-pad". The last two parts exist only on
                // this client, taken from the one-time-pad step, so ResetInternals must not run
                // before this comparison.
                if(ls_LocalSignature.Equals(ls_ResponseSignature) == true)
                {
                    //Validation success
                    m_PurchaseList.Add(lo_TransactionInfo);
                    le_FinalState = OPERATION_STATE.SUCCESS;
                    ls_ResultString = lo_TransactionInfo.m_TransactionID;
                }
                else
                {
                    //Validation doesnt match. Throw an error message
                    le_FinalState = OPERATION_STATE.FAILED;
                    ls_ResultString = lo_TransactionInfo.GetProductID() + " (Invalid signature)";
                }                               
                
                // Consumption is set after the comparison, so the store transaction is finished
                // whether the signature matched or not. If an exception was thrown above this line
                // it is never reached, so the purchase stays pending and can be retried.
                lb_ShouldConsume = true;
            }
            catch(System.Exception lo_Exception)
            {
                //Something unexpected happened. Allow the user to try again
                le_FinalState = OPERATION_STATE.FAILED;
                ls_ResultString = lo_TransactionInfo.GetProductID() + "(System exception: " + lo_Exception.Message + " )";
            }
        }
        else
        {
            if(ao_RequestData.ContainsKey(ServerRequestManager.KEY_ERROR_ID) && ao_RequestData[ServerRequestManager.KEY_ERROR_ID] != null)
            {
                int li_ErrorID = ReturnExtensions.ResultToInt(ao_RequestData[ServerRequestManager.KEY_ERROR_ID]);

                //Could not connect or handle request. Return an error message accordingly
                switch(li_ErrorID)
                {
                    case 65536:
                    case 131072:
                    {
                        ls_ResultString = (string)ao_RequestData[ServerRequestManager.KEY_ERROR_INFO];

                        break;
                    }

                    case 60000:
                    {
                        ls_ResultString = "Try again later";

                        break;
                    }

                    // Error IDs 60001, 9999 and 56 finish the store transaction even though the
                    // result is FAILED. 60000, 65536, 131072 and any other ID leave it pending.
                    case 60001:
                    {
                        //NOTE: THIS CASE MAY CAUSE DUPLICATION IF THE PRODUCT IS FAKE
                        ls_ResultString = lo_TransactionInfo.GetProductID() + " (Invalid transaction)";

                        lb_ShouldConsume = true;

                        break;
                    }

                    //Product or transaction duplication
                    case 9999:
                    {
                        ls_ResultString = lo_TransactionInfo.GetProductID() + " (Duplication)";

                        lb_ShouldConsume = true;

                        break;
                    }
              
	                //System identified piracy
                    case 56:
                    {
                        ls_ResultString = lo_TransactionInfo.GetProductID() + " (Invalid transaction)";
                      
                        lb_ShouldConsume = true;

                        break;
                    }
                }
            }
        }
         
        lo_TransactionInfo.ResetInternals();

        // ResetInternals above clears only the key, pad and random string. m_Receipt survives,
        // which is what finishing the store transaction needs.
        if(lb_ShouldConsume == true)
        {
            //If the request event was successful, but the validation actually produced a failed result
            //or if the validation is success, the library must consume the purchase
            ValnorexPurchaseManager_FinishTransaction(lo_TransactionInfo.m_Receipt);
        }

        if(m_CurrentCallback != null)
        {
            m_CurrentCallback(le_FinalState, ls_ResultString, string.Empty);
            
            if(m_ResetPurchaseCallback == true)
            {
                m_CurrentCallback = null;
            }
        }

        if(m_ConfirmingPurchaseList.Count == 0)
        {
            m_WaitingForResult = false; 
        }
    }

#region RestoreTransactions_EVENTS
    private void RestoreSuccess(string ao_Empty)
    {
        if(m_CurrentCallback != null)
        {
            //Restoration was successful

            string ls_Result = "{\"restored_products\":[";
            string ls_Separator = string.Empty;

            foreach(string ls_RestoredProduct in mo_RestoredProductNameList)
            {
                ls_Result += (ls_Separator + "\"" + ls_RestoredProduct + "\"");
                ls_Separator = ",";
            }

            ls_Result += "],\"unknown_skus\":[";
            ls_Separator = string.Empty;

            foreach(string ls_RestoredSku in mo_UnknownRestoredSKUList)
            {
                ls_Result += (ls_Separator + "\"" + ls_RestoredSku+ "\"");
                ls_Separator = ",";
            }

            ls_Result += "]}";

            m_CurrentCallback(OPERATION_STATE.SUCCESS, ls_Result, string.Empty);
            m_CurrentCallback = null;   
        }

        m_WaitingForResult = false;
    }
    
    private void RestoreError(string ao_Error)
    {
        if(m_CurrentCallback != null)
        {
            //Restoration failed
            m_CurrentCallback(OPERATION_STATE.FAILED, ao_Error, string.Empty);
            m_CurrentCallback = null;   
        }

        m_WaitingForResult = false;
    }

    private void RestoredTransaction(string ao_TransactionJSON)
    {
        Dictionary<string, object> lo_Products = (Dictionary<string, object>)Json.Deserialize(ao_TransactionJSON);

        string ls_ProductName = (string)lo_Products["ProductID"];

        ProductInformation lo_ProductInfo = GetProductInformationByID(ls_ProductName);

        Dictionary<string, object> lo_RestoreDictionary = new Dictionary<string, object>();
        lo_RestoreDictionary.Add("sku", ls_ProductName);

        // Known SKUs are reported by product name and unknown ones by raw SKU. In the event
        // dictionary "name" is empty for unknown SKUs.
        if(lo_ProductInfo != null)
        {
            //We track known and unknown separately to avoid unnecessary validation
            mo_RestoredProductNameList.Add(lo_ProductInfo.GetName());
            lo_RestoreDictionary.Add("name", lo_ProductInfo.GetName());
        }
        else
        {
            mo_UnknownRestoredSKUList.Add(ls_ProductName);
            lo_RestoreDictionary.Add("name", string.Empty);
        }

        // The per-product event fires for each restored transaction before RestoreSuccess.
        // "devicetransaction" is always present, "original_data" only when the plugin sent OS
        // data.
        if(m_RestoreProductEvent != null)
        {
            //For every Product restore we also give this as a tip info
            if(lo_Products.ContainsKey("TransactionID"))
            {
                lo_RestoreDictionary.Add("devicetransaction", (string)lo_Products["TransactionID"]);
            }
            else
            {
                lo_RestoreDictionary.Add("devicetransaction", string.Empty);
            }

            if(lo_Products.ContainsKey("OS_Data"))
            {
                lo_RestoreDictionary.Add("original_data", ReturnExtensions.ResultToString(lo_Products["OS_Data"]));   
            }

            m_RestoreProductEvent(lo_RestoreDictionary);
        }
    }
#endregion

    /// <summary>
    /// Gets a purchase information by transaction ID.
    /// </summary>
    /// <returns>The purchase information.</returns>
    /// <param name="ao_TransactionID">The transaction identifier.</param>
    private PurchaseInformation GetConfirmingPurchase(string ao_TransactionID)
    {
        for(int li_PurchaseIt = 0; li_PurchaseIt < m_ConfirmingPurchaseList.Count; li_PurchaseIt++)
        {
            if(m_ConfirmingPurchaseList[li_PurchaseIt].m_TransactionID.Equals(ao_TransactionID))
            {                               
                return m_ConfirmingPurchaseList[li_PurchaseIt];
            }
        }   
        
        return null;
    }

    /// <summary>
    /// Event triggered when all pending transactions are processed.
    /// </summary>
    /// <param name="ao_Empty">The string was never implemented.</param>
    private void PendingTransactionCompleted(string ao_Empty)
    {
        // The busy flag is released only when no purchase is still awaiting server validation.
        // Otherwise the last validation handler clears it.
        if(m_ConfirmingPurchaseList.Count == 0)
        {
            m_WaitingForResult = false; 
        }
    }

    /// <summary>
    /// Gets the native purchases manager instance.
    /// </summary>
    private void InternalInit()
    {
        // The native manager is fetched once and reused. Later calls leave it untouched.
        if(m_PurchasesManager == null)
        {
            using(AndroidJavaClass lo_PluginClass = new AndroidJavaClass("com.galdavo.PurchasesManager"))
            {
                m_PurchasesManager = lo_PluginClass.CallStatic<AndroidJavaObject>("GetInstance");
            }
        }
    }

    private bool ValnorexPurchaseManager_Init(string ao_ManagerObjName, string ao_ClientID, string ao_JSONProductIDList)
    {
        // Without a native manager every wrapper reports failure, so public operations return
        // false rather than throwing.
        if(m_PurchasesManager != null)
        {
            return m_PurchasesManager.Call<bool>("ValnorexPurchaseManager_Init", ao_ManagerObjName, ao_ClientID, ao_JSONProductIDList);
        }

        return false;
    }

    private bool ValnorexPurchaseManager_IsEnabled()
    {
        if(m_PurchasesManager != null)
        {
            return m_PurchasesManager.Call<bool>("ValnorexPurchaseManager_IsEnabled");
        }

        return false;
    }

    private bool ValnorexPurchaseManager_Disconnect()
    {
        if(m_PurchasesManager != null)
        {
            return m_PurchasesManager.Call<bool>("ValnorexPurchaseManager_Disconnect");
        }

        return false;
    }

    private bool ValnorexPurchaseManager_IsLoggedIn()
    {
        if(m_PurchasesManager != null)
        {
            return m_PurchasesManager.Call<bool>("ValnorexPurchaseManager_IsLoggedIn");
        }

        return false;
    }

    private bool ValnorexPurchaseManager_RestoreTransactions()
    {
        if(m_PurchasesManager != null)
        {
            return m_PurchasesManager.Call<bool>("ValnorexPurchaseManager_RestoreTransactions");
        }

        return false;
    }

    private bool ValnorexPurchaseManager_PurchaseProduct(string ao_ProductID, int ai_Quantity)
    {
        if(m_PurchasesManager != null)
        {
            return m_PurchasesManager.Call<bool>("ValnorexPurchaseManager_PurchaseProduct", ao_ProductID, ai_Quantity);
        }

        return false;
    }

    private bool ValnorexPurchaseManager_HasPendingTransactions()
    {
        if(m_PurchasesManager != null)
        {
            return m_PurchasesManager.Call<bool>("ValnorexPurchaseManager_HasPendingTransactions");
        }

        return false;
    }

    private bool ValnorexPurchaseManager_ProcessPendingTransactions()
    {
        if(m_PurchasesManager != null)
        {
            return m_PurchasesManager.Call<bool>("ValnorexPurchaseManager_ProcessPendingTransactions");
        }

        return false;
    }

    private bool ValnorexPurchaseManager_FinishTransaction(string ao_Receipt)
    {
        if(m_PurchasesManager != null)
        {
            return m_PurchasesManager.Call<bool>("ValnorexPurchaseManager_FinishTransaction", ao_Receipt);
        }

        return false;
    }

    private string ValnorexPurchaseManager_GetLocaleCountry()
    {
        if(m_PurchasesManager != null)
        {
            return m_PurchasesManager.Call<string>("ValnorexPurchaseManager_GetLocaleCountry");
        }

        return string.Empty;
    }
}
