CREATE TABLE IF NOT EXISTS shop_data (ShopID INT PRIMARY KEY, ShopCode VARCHAR(20));
CREATE TABLE IF NOT EXISTS materials (MaterialID INT PRIMARY KEY, MaterialCode VARCHAR(50));
CREATE TABLE IF NOT EXISTS document (DocumentID INT, ShopID INT, DocumentTypeID INT, DocumentNumber VARCHAR(50), DocumentDate DATE,
    FromInvID INT, ToInvID INT, DocBatchID INT, DocBatchShopID INT, PRIMARY KEY (DocumentID, ShopID));
CREATE TABLE IF NOT EXISTS docdetail (DocDetailID INT, DocumentID INT, ShopID INT, MaterialID INT, ProductAmount DECIMAL(18,2),
    ProductPricePerUnit DECIMAL(18,2), PRIMARY KEY (DocDetailID, ShopID));
