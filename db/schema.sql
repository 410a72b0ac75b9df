CREATE SEQUENCE bo_serial_no;

CREATE TABLE bo_pg_request (
    RefNo text, ClientCode text, Amount text, BankRefNo text, ProductType text, SessionId text, SegmentId text
);

CREATE FUNCTION stp_GetBOSerialNo() RETURNS bigint LANGUAGE sql
AS $$ SELECT nextval('bo_serial_no') $$;

CREATE FUNCTION stp_InsertBOPGRequest(text, text, text, text, text, text, text) RETURNS SETOF text LANGUAGE sql
AS $$ INSERT INTO bo_pg_request VALUES ($1, $2, $3, $4, $5, $6, $7) RETURNING RefNo $$;
