USE library;

INSERT INTO book (id, title) VALUES (1, 'Notes; and Queries'), (2, 'The ''Quoted'' Book');
INSERT INTO loan VALUES (1, '2024-01-02'), (1, '2024-02-03');
