<%@ Page Language="C#" %>
<html><body><p>You are signed out.</p></body></html>
