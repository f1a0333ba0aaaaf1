-- Server settings (part 003)
CREATE TABLE Settings (
    Language nvarchar(10) NULL,
    DimensioneMaxAllegatiMB int NULL
)
GO
