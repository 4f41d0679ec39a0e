/*
 * Wraps the DAM web service's job operations: cancelling catalog jobs and checkout jobs, and
 * deleting jobs, catalog jobs and file notification jobs. Every public method looks up the ALDAMWS
 * address through the base class and builds a fresh proxy that carries the header from
 * GetRequestHeader. It then makes one or more service calls and returns the service's error XML,
 * or a prepared error XML when no address is configured. The two cancel methods build their
 * request XML from a comma-separated ID string, while the delete methods pass the caller's XML
 * through unchanged. The proxy and URL fields are reassigned on every call rather than reused.
 */
using System;
using System.Text;
using Welbeza.Solutions.Facade.CommonFacade;

namespace Welbeza.Solutions.Facade.DAMFacade
{
    /// <summary>
    /// To handle the DAM Jobs related functionalities.
    /// </summary>
    public class DAMJobs : DamFacadeBase
    {
        #region variables
        /// <summary>
        /// Proxy for the DAM web service; each public method creates a new instance and points it
        /// at the looked-up URL before using it.
        /// </summary>
        Welbeza.WebServices.ALDAMWS.ALDAMWS ObjDamWs;
        string WebServiceUrl = "";       
        #endregion

        /// <summary>
        /// Constructor
        /// </summary>       
        public DAMJobs(string SessionID,string UserID, string TenantName, string CurrentLanguage) : base(SessionID, UserID, TenantName, CurrentLanguage)
        {
        }

        /// <summary>
        /// To Cancel a Job
        /// </summary>
        public string CancelJob(string CatalogJobIDs)
        {
            string InputXML = "";
            string CatalogJobID = "";

            WebServiceUrl = base.GetWebServiceURL("ALDAMWS");

            if (!String.IsNullOrEmpty(WebServiceUrl))
            {
                ObjDamWs = new Welbeza.WebServices.ALDAMWS.ALDAMWS();
                ObjDamWs.Url = WebServiceUrl;
                ObjDamWs.ALServiceHeaderValue = GetRequestHeader();

                // With an empty ID string no request is sent, and the method returns whatever the
                // inherited ErrorXML already holds.
                if (!String.IsNullOrEmpty(CatalogJobIDs))
                {
                    InputXML = "<CATALOGJOBCOLLECTION>";

                    // Consumes the ID string one comma-separated piece per pass, so "12,34" yields
                    // CATALOGJOB entries for 12 and 34; a trailing comma, as in "12,", leaves an
                    // empty remainder and ends the loop.
                    while (!String.IsNullOrEmpty(CatalogJobIDs))
                    {
                        InputXML += "<CATALOGJOB>";

                        // The test is > 0 rather than >= 0, so a remainder that starts with a
                        // comma, such as ",34" left over from "12,,34", is taken whole as one ID.
                        if (CatalogJobIDs.IndexOf(",") > 0)
                        {
                            CatalogJobID = CatalogJobIDs.Substring(0, CatalogJobIDs.IndexOf(","));
                            CatalogJobIDs = CatalogJobIDs.Substring(CatalogJobIDs.IndexOf(",") + 1);
                        }
                        else
                        {
                            CatalogJobID = CatalogJobIDs;
                            CatalogJobIDs = "";
                        }
                        // Each ID is XML-escaped so characters like < or & cannot break the
                        // request document; every job in the batch gets the same Cancelled status.
                        InputXML = InputXML + "<CATALOGJOBID>" + System.Security.SecurityElement.Escape(CatalogJobID) + "</CATALOGJOBID>";
                        InputXML += "<STATUS>Cancelled</STATUS>";
                        InputXML += "</CATALOGJOB>";
                    }

                    InputXML += "</CATALOGJOBCOLLECTION>";
                    // All jobs go to the service in a single CancelCatalogJobs call, and its
                    // result becomes the method's return value.
                    ErrorXML = ObjDamWs.CancelCatalogJobs(InputXML);
                }
            }
            else
            {
                return ALSolutionCommon.PrepareErrorXML("DAM Webservice dose not exists");
            }
            return ErrorXML;
        }

        /// <summary>
        /// To Cancel a Checkout Job
        /// </summary> 
        public string CancelCheckOutJob(string CheckOutJobIDs)
        {
            StringBuilder InputXML = null;
            string JobID = "";
            string JobErrorXML = null;

            WebServiceUrl = base.GetWebServiceURL("ALDAMWS");

            if (!String.IsNullOrEmpty(WebServiceUrl))
            {
                ObjDamWs = new Welbeza.WebServices.ALDAMWS.ALDAMWS();
                ObjDamWs.Url = WebServiceUrl;
                ObjDamWs.ALServiceHeaderValue = GetRequestHeader();

                if (!String.IsNullOrEmpty(CheckOutJobIDs))
                {
                    // Unlike CancelJob, each checkout job is sent in its own UpdateJob call. The
                    // remaining jobs are still cancelled after a failure, and the last failure is
                    // returned.
                    ErrorXML = null;
                    while (!String.IsNullOrEmpty(CheckOutJobIDs))
                    {
                        // A new builder for each job keeps every UpdateJob request to a single
                        // DAMJOB element.
                        InputXML = new StringBuilder();
                        InputXML.Append("<DAMJOB>");
                        // Same splitting as CancelJob, including the > 0 test that takes a
                        // remainder starting with a comma as one ID.
                        if (CheckOutJobIDs.IndexOf(",") > 0)
                        {
                            JobID = CheckOutJobIDs.Substring(0, CheckOutJobIDs.IndexOf(","));
                            CheckOutJobIDs = CheckOutJobIDs.Substring(CheckOutJobIDs.IndexOf(",") + 1);
                        }
                        else
                        {
                            JobID = CheckOutJobIDs;
                            CheckOutJobIDs = "";
                        }
                        // The DAMJOB element carries the escaped ID and the status literal
                        // Canceled.
                        InputXML.AppendFormat("<DAMJOBID>{0}</DAMJOBID><STATUS>Canceled</STATUS></DAMJOB>",System.Security.SecurityElement.Escape(JobID));
                        JobErrorXML = ObjDamWs.UpdateJob(InputXML.ToString());
                        if (!String.IsNullOrEmpty(JobErrorXML))
                        {
                            ErrorXML = JobErrorXML;
                        }
                    }
                }               
            }
            else
            {
                return ALSolutionCommon.PrepareErrorXML("DAM Webservice dose not exists");
            }
            return ErrorXML;
        }

        /// <summary>
        /// To Delete a Job
        /// </summary>
        public string DeleteJob(string JobXml)
        {
            // Unlike the cancel methods, JobXml is forwarded to DeleteJob unchanged, so the caller
            // must supply request XML in the form the service expects.
            WebServiceUrl = base.GetWebServiceURL("ALDAMWS");

            if (!String.IsNullOrEmpty(WebServiceUrl))
            {
                ObjDamWs = new Welbeza.WebServices.ALDAMWS.ALDAMWS();
                ObjDamWs.Url = WebServiceUrl;
                ObjDamWs.ALServiceHeaderValue = GetRequestHeader();
                ErrorXML = ObjDamWs.DeleteJob(JobXml);
            }
            else
            {
                return ALSolutionCommon.PrepareErrorXML("DAM Webservice dose not exists");
            }
            return ErrorXML;
        }

        /// <summary>
        /// Method to delete a catalog job 
        /// </summary>
        /// <param name="JobXml"></param>
        public string DeleteCatalogJobs(string JobXml)
        {
            // Same lookup-and-forward pattern as DeleteJob, sending JobXml unchanged to the
            // service's DeleteCatalogJobs operation.
            WebServiceUrl = base.GetWebServiceURL("ALDAMWS");

            if (!String.IsNullOrEmpty(WebServiceUrl))
            {
                ObjDamWs = new Welbeza.WebServices.ALDAMWS.ALDAMWS();
                ObjDamWs.Url = WebServiceUrl;
                ObjDamWs.ALServiceHeaderValue = GetRequestHeader();
                ErrorXML = ObjDamWs.DeleteCatalogJobs(JobXml);
            }
            else
            {
                return ALSolutionCommon.PrepareErrorXML("DAM Webservice dose not exists");
            }
            return ErrorXML;
        }

         /// <summary>
        /// Method to delete File Notification job 
        /// </summary>
        /// <param name="FileNotificationXml"></param>
        public string DeleteFileNotificationJobs(string FileNotificationXml)
        {
            // Same lookup-and-forward pattern again; FileNotificationXml goes unchanged to
            // DeleteFileNotificationJobs.
            WebServiceUrl = base.GetWebServiceURL("ALDAMWS");

            if (!String.IsNullOrEmpty(WebServiceUrl))
            {
                ObjDamWs = new Welbeza.WebServices.ALDAMWS.ALDAMWS();
                ObjDamWs.Url = WebServiceUrl;
                ObjDamWs.ALServiceHeaderValue = GetRequestHeader();
                ErrorXML = ObjDamWs.DeleteFileNotificationJobs(FileNotificationXml);
            }
            else
            {
                return ALSolutionCommon.PrepareErrorXML("DAM Webservice dose not exists");
            }
            return ErrorXML;
        }

    }
}
