<%@ Application Inherits="SOLRELIN.MvcApplication" Language="C#" %>
