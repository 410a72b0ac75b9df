<%@ Page Language="C#" Inherits="PaymentGateway_BackOfficeRequest" %>
<form runat="server"><input type="hidden" id="XML" runat="server" /></form>
