/*
 * On a first, non-postback load, the page reads client, session, product, segment, amount and bank
 * reference values from the query string. It then fetches a serial number from a stored procedure,
 * writes an XML fragment built from these values into the hidden field, and records the same
 * request through a second stored procedure. The connection string and DataFetcher are fields
 * shared by Page_Load and InsertBackOfficeRequest, and the insert replaces both. Each method logs
 * its exceptions and swallows them instead of rethrowing.
 */
using System;
using System.Security;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using GenericDBManipulation;
using LORVETRO.GenericBL;

public class PaymentGateway_BackOfficeRequest : LORVETRO.BasePageUI
{
    protected HtmlInputHidden XML;
    private DataFetcher df;
    string strConnection;

    protected void Page_Load(object sender, EventArgs e)
    {
        try
        {
            strConnection = GenericConfigManager.PG_CONN_STRING;
            df = new DataFetcher(strConnection);

            int RowsAffected = 0;
            string ErrorMessage = "";
            if (!IsPostBack)
	        {
                string ClientCode=Request.QueryString["ClientCode"];
		        string SessionId=Request.QueryString["SessionId"];
		        string ProductType=Request.QueryString["ProductType"];
		        string SegmentId=Request.QueryString["SegmentId"];
                string Amount=Request.QueryString["Amount"];
                string BankRefNo=Request.QueryString["BankRefNo"];
                string strSQL = "Exec stp_GetBOSerialNo";
                // If the procedure returns null, ToString throws here and control jumps to the
                // catch block, so the hidden field is never set and no insert runs.
                string RefNo = df.ExecuteScalar(strSQL, ref RowsAffected, ref ErrorMessage).ToString();
                df.CloseConnection();

                // The XML is built before the insert, so a failed insert leaves the field filled.
                XML.Value = BackOfficeRequest(ClientCode,SessionId,ProductType,SegmentId,RefNo,Amount,BankRefNo);

                InsertBackOfficeRequest(ClientCode,SessionId,ProductType,SegmentId,RefNo,Amount,BankRefNo);
                LORVETRO.LogWriter.WriteLog(@"PaymentGateway_BackOfficeRequest" ,"Page_Load", "Request sent to BackOffice", "PG");
	        }
        }
        catch (Exception ex)
        {
            LORVETRO.LogWriter.WriteLog(@"PaymentGateway_BackOfficeRequest" ,"Page_Load", ex.Message, "PG");
        }
        finally
        {
            //Close connection
            if (df.IsConnected)
                df.CloseConnection();
        }
    }
    
    public string BackOfficeRequest(string strClientCode, string strSessionId, string strProductType, string strSegmentId, string strRefNo,string strAmount,string strBankRefNo)
    {
	    string strBO;
        try
	    {
		    // SecurityElement.Escape turns markup characters into entities, so "A&B" becomes
		    // "A&amp;B". A null input adds nothing to the string. RefNo is inserted as returned by
		    // the database, without escaping.
		    strBO="<ClientCode>" + SecurityElement.Escape(strClientCode) + "</ClientCode>" + "<SessionId>" + SecurityElement.Escape(strSessionId) + "</SessionId>" + 
            "<ProductType>" + SecurityElement.Escape(strProductType) + "</ProductType>" + "<Amount>" + SecurityElement.Escape(strAmount) + "</Amount>" +
            "<RefrenceNo>" + strRefNo + "</RefrenceNo>" +
            "<SegmentId>" + SecurityElement.Escape(strSegmentId) + "</SegmentId>" +
            "<BankRefNo>" + SecurityElement.Escape(strBankRefNo) + "</BankRefNo>";
            LORVETRO.LogWriter.WriteLog(@"PaymentGateway_BackOfficeRequest" ,"Page_Load", strBO, "PG");
		    return strBO;
	    }
        catch(Exception e)
	    {
            LORVETRO.LogWriter.WriteLog(@"PaymentGateway_BackOfficeRequest" ,"Page_Load", e.ToString(), "PG");
		    // Returning an empty string on failure leaves the hidden field empty.
		    return "";
	    }
    }	

    public void InsertBackOfficeRequest(string strClientCode, string strSessionId, string strProductType, string strSegmentId, string strRefNo,string strAmount,string strBankRefNo)
    {
        try
	    {
            strConnection = GenericConfigManager.PG_CONN_STRING;
            // This overwrites the shared df field that Page_Load checks in its finally block.
            df = new DataFetcher(strConnection);

            int RowsAffected = 0;
            string ErrorMessage = "";
            
            // The procedure takes its arguments in a different order from this method's
            // parameters: ref no, client code, amount, bank ref, product type, session, then
            // segment.
            string strSQL = "Exec stp_InsertBOPGRequest '"+SqlQuote(strRefNo)+"','"+SqlQuote(strClientCode)+"','"+SqlQuote(strAmount)+"','"+SqlQuote(strBankRefNo)+"','"+SqlQuote(strProductType)+"','"+SqlQuote(strSessionId)+"','"+SqlQuote(strSegmentId)+"'";
            df.ExecuteQuery(strSQL, ref RowsAffected, ref ErrorMessage);
            df.CloseConnection();
            // A zero row count is only logged. The caller is not told.
            if(RowsAffected > 0)
	        {
                LORVETRO.LogWriter.WriteLog(@"PaymentGateway_BackOfficeRequest" ,"InsertBackOfficeRequest", "Request record inserted into database successfully for BackOffice", "PG");
	        }
	        else
	        {
                LORVETRO.LogWriter.WriteLog(@"PaymentGateway_BackOfficeRequest" ,"InsertBackOfficeRequest", "Error in inserting Request for BackOffice", "PG");
	        }
	    }
        catch(Exception ex)
	    {
            LORVETRO.LogWriter.WriteLog(@"PaymentGateway_BackOfficeRequest" ,"InsertBackOfficeRequest", ex.ToString(), "PG");
	    }
    }

    private static string SqlQuote(string value)
    {
        // Doubles each single quote, so O'Neil becomes O''Neil. A null stays null, and the
        // concatenation then produces an empty quoted argument ''.
        return value == null ? null : value.Replace("'", "''");
    }
}
