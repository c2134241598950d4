DELETE FROM shop_data; DELETE FROM materials; DELETE FROM document; DELETE FROM docdetail;
INSERT INTO shop_data VALUES (1, 'HQ'), (2, 'BR2');
INSERT INTO materials VALUES (1, 'M001'), (2, 'M002');
SET @first = CURDATE() - INTERVAL DAY(CURDATE()) - 1 DAY;
INSERT INTO document VALUES (1, 1, 1, 'TR-1', @first, 1, 2, 12, 1), (2, 1, 1, 'TR-2', LAST_DAY(@first), 1, 2, 0, 0),
    (3, 1, 1, 'TR-3', @first, 1, 2, 13, 1), (4, 1, 1, 'TR-4', @first - INTERVAL 1 DAY, 1, 2, 12, 1), (5, 1, 2, 'SA-1', @first, 1, 0, 0, 0),
    (6, 1, 3, 'RB-1', @first, 2, 1, 0, 0), (7, 1, 4, 'FR-1', @first, 1, 2, 12, 1), (8, 1, 5, 'FT-1', @first, 1, 2, 12, 1);
INSERT INTO docdetail SELECT DocumentID, DocumentID, ShopID, 1, 2, 10.5 FROM document;
INSERT INTO docdetail VALUES (10, 1, 1, 2, 1, 3);
