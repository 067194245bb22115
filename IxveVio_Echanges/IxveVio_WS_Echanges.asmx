<%@ WebService Language="C#" Class="IxveVio_Echanges.IxveVio_Echanges" %>
