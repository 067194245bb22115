<%@ WebService Language="C#" Class="IxveVio_WS_Parser.IxveVio_WS_Parser" %>
