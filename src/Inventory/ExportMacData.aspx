<%@ Page Language="C#" AutoEventWireup="true" CodeFile="ExportMacData.aspx.cs" Inherits="Inventory_ExportMacData" EnableEventValidation="false" %>
<!DOCTYPE html>
<html>
<head><title>Export MAC-5 Data</title></head>
<body>
<form id="form1" runat="server">
<asp:Literal ID="Require_var" runat="server" />
<p>From <asp:DropDownList ID="ddlDay" runat="server" /><asp:DropDownList ID="ddlMonth" runat="server" /><asp:DropDownList ID="ddlYear" runat="server" />
to <asp:DropDownList ID="ddlDayTo" runat="server" /><asp:DropDownList ID="ddlMonthTo" runat="server" /><asp:DropDownList ID="ddlYearTo" runat="server" /></p>
<p>Batches (docBatchID:docBatchShopID, ...) <input id="batches" /> <label><input type="checkbox" id="notBatch" /> include documents without batch</label></p>
<p><asp:LinkButton ID="btnTransfer" runat="server" OnClick="ExportTransfer" OnClientClick="return postBatches('btnTransfer')" Text="Export transfer" /></p>
<p><asp:LinkButton ID="btnSale" runat="server" OnClick="ExportSale" Text="Export sale" /></p>
<p><asp:LinkButton ID="btnROBranch" runat="server" OnClick="ExportROBranch" Text="Export receive from branch" /></p>
<p><asp:RadioButton ID="rdoFranchiseRequest" runat="server" GroupName="franchise" Checked="true" Text="Franchise request" />
<asp:RadioButton ID="rdoFranchiseTransfer" runat="server" GroupName="franchise" Text="Franchise transfer" />
<asp:LinkButton ID="btnFranchise" runat="server" OnClick="ExportFranchise" OnClientClick="return postBatches('btnFranchise')" Text="Export franchise" /></p>
</form>
<script type="text/javascript">
    //*** Posts the batches as the JSON that BatchInfo reads, or nothing when no batch is chosen
    function postBatches(target) {
        var list = document.getElementById('batches').value.split(',').filter(function (s) { return s.trim(); }).map(function (s) {
            var pair = s.split(':');
            return { docBatchID: +pair[0], docBatchShopID: +pair[1] };
        });
        var notBatch = document.getElementById('notBatch').checked;
        __doPostBack(target, list.length || notBatch ? JSON.stringify({ batchList: list, includeNotBatch: notBatch }) : '');
        return false;
    }
</script>
</body>
</html>
